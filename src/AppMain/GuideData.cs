using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace AppMain
{
	/// <summary>
	/// One step of the new-user guide: which top-menu tab and left-menu item it opens.
	/// </summary>
	[Serializable]
	public class NewPlayerGuide
	{
		public int id;
		public int triggerTopMenuIndex;
		public int triggerLeftIndex;
	}

	[Serializable]
	public class GuideSet
	{
		public List<NewPlayerGuide> guides = new List<NewPlayerGuide>();
		/// <summary>Ids of the guides the user has finished, so a later start goes on from the next one.</summary>
		public List<int> finishedIds = new List<int>();
	}

	/// <summary>
	/// A static store of the new-user guide's steps, kept in GuideSet.json under the data path; the first load
	/// seeds it from the packaged defaults when they are there, like SceneData. A new user (AppVar.IsNewUser, from
	/// AppMain's CheckNewUser) is led through the guides in their order, each once; a known user gets only the effect
	/// guide, and only after TryEffectGuide has asked for it.
	/// </summary>
	public class GuideData
	{
		public static GuideSet data;

		/// <summary>The effect guide: finishing it turns the effect toggle on (GuideManager.FinishGuide).</summary>
		private const int EffectGuideId = 5;

		private static bool effectGuideAsked;

		public static void Instance2Json()
		{
			try
			{
				string json = JsonUtility.ToJson(data, true);
				File.WriteAllText(FilePath.DataPath + "/GuideSet.json", json, Encoding.UTF8);
			}
			catch (Exception e)
			{
				Debug.LogError(e.ToString());
			}
		}

		/// <summary>
		/// The guide to show now: the effect guide while it is asked for and not finished, else for a new user the
		/// first guide not finished yet; null when there is none.
		/// </summary>
		public static NewPlayerGuide GetCurNewPlayerGuide()
		{
			if (effectGuideAsked)
			{
				NewPlayerGuide effect = data.guides.Find(g => g.id == EffectGuideId && !data.finishedIds.Contains(g.id));
				if (effect != null)
				{
					return effect;
				}
			}
			if (!AppVar.IsNewUser)
			{
				return null;
			}
			return data.guides.Find(g => !data.finishedIds.Contains(g.id));
		}

		/// <summary>
		/// Asks for the effect guide; true when the data holds it and the user has not finished it yet.
		/// </summary>
		public static bool TryEffectGuide()
		{
			effectGuideAsked = data.guides.Exists(g => g.id == EffectGuideId && !data.finishedIds.Contains(g.id));
			return effectGuideAsked;
		}

		/// <summary>
		/// Marks the current guide finished and saves, so the next GetCurNewPlayerGuide gives the following one.
		/// </summary>
		public static void FinishCurGuide()
		{
			NewPlayerGuide cur = GetCurNewPlayerGuide();
			if (cur == null)
			{
				return;
			}
			data.finishedIds.Add(cur.id);
			if (cur.id == EffectGuideId)
			{
				effectGuideAsked = false;
			}
			Instance2Json();
		}

		public static void Json2Instance()
		{
			effectGuideAsked = false;
			try
			{
				string path = FilePath.DataPath + "/GuideSet.json";
				string defaultPath = FilePath.AssetsPath + "defaultRes/GuideSet.json";
				if (!File.Exists(path) && File.Exists(defaultPath))
				{
					File.Copy(defaultPath, path);
				}
				data = File.Exists(path) ? JsonUtility.FromJson<GuideSet>(File.ReadAllText(path)) : null;
			}
			catch (Exception e)
			{
				Debug.LogError(e.ToString());
			}
			if (data == null)
			{
				data = new GuideSet();
			}
		}
	}
}
