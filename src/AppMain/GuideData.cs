using System;
using System.Collections.Generic;
using System.IO;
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
	}

	/// <summary>
	/// A static store of the new-user guide's steps, kept in GuideSet.json under the data path; the first load
	/// seeds it from the packaged defaults when they are there, like SceneData.
	/// </summary>
	public class GuideData
	{
		public static GuideSet data;

		public static void Json2Instance()
		{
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
