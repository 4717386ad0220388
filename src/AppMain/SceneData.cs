using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace AppMain
{
	[Serializable]
	public class SceneSet
	{
		public SceneCache cache = new SceneCache();
		public List<Scene> scenes = new List<Scene>();
		public List<DownloadDecoration> downloadDecorations = new List<DownloadDecoration>();
		public List<EventDecoration> eventDecorations = new List<EventDecoration>();

		public Scene FindScene(string name)
		{
			return scenes.Find(s => s.name == name);
		}

		public Decoration FindDecItem(string id)
		{
			return (Decoration)eventDecorations.Find(d => d.id == id) ?? downloadDecorations.Find(d => d.id == id);
		}
	}

	/// <summary>
	/// A static store of the scene cache, the scenes and the decorations, kept in SceneSet.json under the data
	/// path; the first load seeds it from the packaged defaults when they are there.
	/// </summary>
	public class SceneData
	{
		public static SceneSet data;

		public static void Instance2Json()
		{
			try
			{
				string json = JsonUtility.ToJson(data, true);
				File.WriteAllText(FilePath.DataPath + "/SceneSet.json", json, Encoding.UTF8);
			}
			catch (Exception e)
			{
				Debug.LogError(e.ToString());
			}
		}

		public static void Json2Instance()
		{
			try
			{
				string path = FilePath.DataPath + "/SceneSet.json";
				string defaultPath = FilePath.AssetsPath + "defaultRes/SceneSet.json";
				if (!File.Exists(path) && File.Exists(defaultPath))
				{
					File.Copy(defaultPath, path);
				}
				data = File.Exists(path) ? JsonUtility.FromJson<SceneSet>(File.ReadAllText(path)) : null;
			}
			catch (Exception e)
			{
				Debug.LogError(e.ToString());
				data = null;
			}
			if (data == null)
			{
				data = new SceneSet();
			}
		}

		/// <summary>
		/// Saves, then has the other program reload the file.
		/// </summary>
		public static void SaveAndSync()
		{
			Instance2Json();
			CdMsg.ProcessSender.Instance.DoProcessCall(new CdMsg.FunCall()
			{
				Namespace = "AppMain",
				className = "SceneData",
				MethodName = "Json2Instance",
			});
		}

		/// <summary>
		/// Drops the saved file and goes back to the defaults.
		/// </summary>
		public static void Reset()
		{
			string path = FilePath.DataPath + "/SceneSet.json";
			if (File.Exists(path))
			{
				File.Delete(path);
			}
			Json2Instance();
		}
	}
}
