/*
 * Adds download bookkeeping to a decoration: downloadId keys its cached data folder and icon,
 * which the IDownloadData members can check for and delete.
 */
using System;
using System.IO;
using UnityEngine;

namespace AppMain
{
	/// <summary>
	/// 下载的动态贴纸卡
	/// </summary>
	[Serializable]
	public class DownloadDecoration : Decoration, IDownloadData
	{
		public int downloadId;

		public DownloadDecoration() { }

		public DownloadDecoration(int downloadId, string name)
		{
			// The name argument is stored in id, not in name.
			this.downloadId = downloadId; this.id = name;
		}

		public int GetDownloadId()
		{
			return downloadId;
		}

		public void SetDownloadId(int id)
		{
			downloadId = id;
		}

		public void SetValue(int id, string name)
		{
			downloadId = id;
			this.id = name;
		}

		public bool IsDownloadData()
		{
			var dir = AppManager.MDManager.GetDataPath(downloadId);
			return Directory.Exists(dir);
		}

		public string GetIcon()
		{
			// Example: downloadId 7 gives the icon folder path followed by Icon_7.png.
			string icon = AppManager.MDManager.GetDataIconPath(downloadId) + "Icon_" + downloadId + ".png";
			return icon;
		}

		public string GetDir()
		{
			return dir;
		}

		public void DelCache()
		{
			// The folder and the icon are removed independently, each only if it exists.
			string dir = AppManager.MDManager.GetDataPath(downloadId);
			if (Directory.Exists(dir))
			{
				Directory.Delete(dir, true);
			}
			var icon = GetIcon();
			if (File.Exists(icon))
			{
				File.Delete(icon);
			}
		}
	}
}
