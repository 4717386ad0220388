using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace AppMain
{
	[Serializable]
	public class HotKeySet
	{
		/// <summary>
		/// The held key of every hotkey, a MainKeyType name (Alt, Ctrl, Shift, Enter, Space or None); none set at first.
		/// </summary>
		public string mainKey;
		/// <summary>
		/// The second key of each hotkey, one character each, in the order of the hotkeys.
		/// </summary>
		public List<string> keysListener = new List<string>();
		/// <summary>
		/// What each hotkey of keysListener plays, in the same order.
		/// </summary>
		public List<ModelHotKey> models = new List<ModelHotKey>();
		/// <summary>
		/// The two-key combinations for default expressions and motions.
		/// </summary>
		public List<ModelHotKey2> models2 = new List<ModelHotKey2>();
	}

	/// <summary>
	/// Static store of the user's hotkeys, saved to HotKeySet.json in the data folder.
	/// </summary>
	public class HotKeyData
	{
		public static HotKeySet data;

		public static void Instance2Json()
		{
			try
			{
				string text = JsonUtility.ToJson(data, true);
				File.WriteAllText(FilePath.DataPath + "/HotKeySet.json", text, Encoding.UTF8);
			}
			catch (Exception e)
			{
				Debug.LogError(e);
			}
		}

		/// <summary>
		/// No file yet means the default hotkeys; data always ends non-null.
		/// </summary>
		public static void Json2Instance()
		{
			try
			{
				string path = FilePath.DataPath + "/HotKeySet.json";
				data = null;
				if (File.Exists(path))
				{
					data = JsonUtility.FromJson<HotKeySet>(File.ReadAllText(path));
				}
				if (data == null)
				{
					data = new HotKeySet();
				}
			}
			catch (Exception e)
			{
				Debug.LogError(e);
				data = new HotKeySet();
			}
		}

		/// <summary>
		/// Deletes the saved hotkeys; data in memory is left unchanged until the next Json2Instance.
		/// </summary>
		public static void Reset()
		{
			string file = FilePath.DataPath + "/HotKeySet.json";
			if (File.Exists(file))
			{
				File.Delete(file);
			}
		}
	}
}
