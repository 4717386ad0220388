/*
 * Manages the downloadable default roles. DefaultDownloadRoleSetData keeps the working set in a
 * static field, loaded either straight from the bundled JSON or from a data-path copy seeded from
 * it. It also caches the bundled list separately in PackageSet so a role can tell whether it
 * shipped with the app, and CheckVersion prunes roles from older saved lists once.
 * BundleCustomRole is a CustomRole stored in the bundled or downloaded role folders, and
 * DefaultDownloadRole is a list entry keyed by downloadId.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using Unity.Collections;
using UnityEngine;

namespace AppMain {

	[Serializable]
	public class BundleCustomRole : CustomRole
	{
		public bool isDownloadRes;

		public override bool IsDefault()
		{
			return true;
		}

		/// <summary>
		/// Ignores IsFaceBuild: e.g. modelAddress "abc" gives AssetsPath + defaultRes/psdRoles/abc
		/// for bundled roles and DataPath/defaultRoles/abc once downloaded, and every inherited
		/// path follows.
		/// </summary>
		public override string GetDir()
		{
			if (!isDownloadRes)
			{
				return FilePath.AssetsPath + "defaultRes/psdRoles/" + modelAddress;
			}
			return FilePath.DataPath + "/defaultRoles/" + modelAddress;
		}

		/// <summary>
		/// Overridden so the copy keeps the BundleCustomRole type and its isDownloadRes flag.
		/// </summary>
		public override BaseRoleJson Clone()
		{
			return JsonUtility.FromJson<BundleCustomRole>(JsonUtility.ToJson(this, true));
		}

		public BundleCustomRole(string name, string caseid, RoleType roleType) : base(name, caseid, roleType)
		{
		}

		/// <summary>
		/// Unlike Default3dRole.Instance2Json, this does not create the target folder first; a
		/// write error is only logged.
		/// </summary>
		public void Instance2Json(string filePath)
		{
			try
			{
				string text = JsonUtility.ToJson(this, true);
				File.WriteAllText(filePath, text, Encoding.UTF8);
			}
			catch (Exception e)
			{
				Debug.LogError(e);
			}
		}

		/// <summary>
		/// Null for an absent file or a parse error.
		/// </summary>
		public static BundleCustomRole Json2Instance(string path)
		{
			try
			{
				BundleCustomRole result = null;
				if (File.Exists(path))
				{
					result = JsonUtility.FromJson<BundleCustomRole>(File.ReadAllText(path));
				}
				return result;
			}
			catch (Exception e)
			{
				Debug.LogError(e);
				return null;
			}
		}
	}

	public class DefaultDownloadRoleSetData
	{
		public static DefaultDownloadRoleSet data;

		/// <summary>
		/// Separate copy of the bundled list, so saves and pruning of data do not change it.
		/// </summary>
		private static DefaultDownloadRoleSet packageData;

		/// <summary>
		/// Saves data to the data path; errors are only logged.
		/// </summary>
		public static void Instance2Json()
		{
			try
			{
				string text = JsonUtility.ToJson(data, true);
				File.WriteAllText(FilePath.DataPath + "/DefaultDownloadRoleSet.json", text, Encoding.UTF8);
			}
			catch (Exception e)
			{
				Debug.LogError(e);
			}
		}

		/// <summary>
		/// Loads the bundled list into data, not into packageData, and skips CheckVersion; a
		/// failure leaves an empty set.
		/// </summary>
		public static void PackageJson2Instance()
		{
			try
			{
				data = JsonUtility.FromJson<DefaultDownloadRoleSet>(File.ReadAllText(FilePath.AssetsPath + "defaultRes/DefaultDownloadRoleSet.json"));
				if (data == null)
				{
					data = new DefaultDownloadRoleSet();
				}
			}
			catch (Exception e)
			{
				data = new DefaultDownloadRoleSet();
				Debug.LogError(e);
			}
		}

		/// <summary>
		/// Seeds the data-path file from the bundled one when it is absent, then loads and migrates
		/// it; any failure leaves an empty set.
		/// </summary>
		public static void DownloadJson2Instance()
		{
			try
			{
				string text = FilePath.DataPath + "/DefaultDownloadRoleSet.json";
				if (!File.Exists(text))
				{
					File.Copy(FilePath.AssetsPath + "defaultRes/DefaultDownloadRoleSet.json", text);
				}
				data = JsonUtility.FromJson<DefaultDownloadRoleSet>(File.ReadAllText(text));
				if (data == null)
				{
					data = new DefaultDownloadRoleSet();
				}
				CheckVersion();
			}
			catch (Exception e)
			{
				data = new DefaultDownloadRoleSet();
				Debug.LogError(e);
			}
		}

		private static void CheckVersion()
		{
			// An empty list is not migrated or saved, so its version stays as loaded.
			if (data.roles.Count <= 0)
			{
				return;
			}
			bool flag = false;
			// Runs once: a list below version 1 is raised to 1 and saved, with roles of the three
			// listed names removed if present, and later loads skip this.
			if (data.version < 1)
			{
				data.version = 1;
				flag = true;
				if (data.roles.Exists((DefaultDownloadRole f) => f.name == "顾炎冰" || f.name == "秋嬅" || f.name == "妹抖酱"))
				{
					data.roles.RemoveAll((DefaultDownloadRole f) => f.name == "顾炎冰" || f.name == "秋嬅" || f.name == "妹抖酱");
				}
			}
			if (flag)
			{
				Instance2Json();
			}
		}

		/// <summary>
		/// Instance method that reads the static data; returns the position of the first role with
		/// the id, or -1 when none matches.
		/// </summary>
		public int GetIndex(int downloadId)
		{
			int result = -1;
			for (int i = 0; i < data.roles.Count; i++)
			{
				if (data.roles[i].downloadId.Equals(downloadId))
				{
					result = i;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Loaded on first access and cached; a read or parse failure throws to the caller, as
		/// there is no catch here.
		/// </summary>
		public static DefaultDownloadRoleSet PackageSet
		{
			get
			{
				if (packageData == null)
				{
					packageData = JsonUtility.FromJson<DefaultDownloadRoleSet>(File.ReadAllText(FilePath.AssetsPath + "defaultRes/DefaultDownloadRoleSet.json"));
				}
				return packageData;
			}
		}
	}

	[Serializable]
	public class DefaultDownloadRoleSet
	{
		public List<DefaultDownloadRole> roles;

		public int version = 1;

		/// <summary>
		/// Starting with an empty list keeps Count checks valid on a fresh set.
		/// </summary>
		public DefaultDownloadRoleSet()
		{
			roles = new List<DefaultDownloadRole>();
		}

		public void Instance2Json(string filePath)
		{
			try
			{
				string text = JsonUtility.ToJson(this, true);
				File.WriteAllText(filePath, text, Encoding.UTF8);
			}
			catch (Exception e)
			{
				Debug.LogError(e);
			}
		}
	}

	[Serializable]
	public class DefaultDownloadRole : BaseRoleJson
	{
		public int downloadId;

		public string ext;

		public RoleType roleType;

		public bool isShowTips;

		public string tips;

		public bool isPublicRole;

		public DefaultDownloadRole(int downloadId, string name, string ext, RoleType roleType, bool isShowTips, string tips, bool isPublicRole)
		{
			this.downloadId = downloadId;
			this.name = name;
			this.ext = ext;
			this.roleType = roleType;
			this.isShowTips = isShowTips;
			this.tips = tips;
			this.isPublicRole = isPublicRole;
		}

		public bool IsShowTips()
		{
			return isShowTips;
		}

		public string GetTips()
		{
			return tips;
		}

		/// <summary>
		/// True when the packaged list has no role with this downloadId, so the role has to come
		/// from a download; the first call loads PackageSet.
		/// </summary>
		public bool IsDownloadRes()
		{
			return !DefaultDownloadRoleSetData.PackageSet.roles.Exists((DefaultDownloadRole f) => f.downloadId == downloadId);
		}

		public override bool IsDefault()
		{
			return true;
		}

		public override RoleType GetRoleType()
		{
			return roleType;
		}

		/// <summary>
		/// Has no folder of its own; its files are found by downloadId, as GetIcon shows.
		/// </summary>
		public override string GetDir()
		{
			return "";
		}

		/// <summary>
		/// E.g. downloadId 7 gives the icon folder for 7 followed by "Icon_7.png".
		/// </summary>
		public override string GetIcon()
		{
			return AppManager.MDManager.GetDataIconPath(downloadId) + "Icon_" + downloadId + ".png";
		}

		public override BaseRoleJson Clone()
		{
			return JsonUtility.FromJson<DefaultDownloadRole>(JsonUtility.ToJson(this, true));
		}
	}
}
