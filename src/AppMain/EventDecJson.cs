using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace AppMain
{
	[Serializable]
	public class EventDecSet
	{
		/// <summary>
		/// The event stickers the user has placed, each with its stage index. They are kept apart from
		/// SceneCache.decConfigs, whose plain DecConfig list would drop the event fields.
		/// </summary>
		public List<EventDecConfig> configs = new List<EventDecConfig>();
	}

	/// <summary>
	/// Static store of the user's event stickers, kept in EventDecProgress.json under the data path (the file
	/// EventDecConfig names). EventDecConfig is not marked serializable, so the file goes through Newtonsoft, which
	/// EventDecConfig.cs brings in, rather than JsonUtility.
	/// </summary>
	public class EventDecJson
	{
		public static EventDecSet data;

		/// <summary>
		/// A missing or unreadable file gives an empty set.
		/// </summary>
		public static void Json2Instance()
		{
			try
			{
				string path = FilePath.DataPath + "/EventDecProgress.json";
				data = File.Exists(path) ? JsonConvert.DeserializeObject<EventDecSet>(File.ReadAllText(path)) : null;
			}
			catch (Exception e)
			{
				Debug.LogError(e.ToString());
				data = null;
			}
			if (data == null)
			{
				data = new EventDecSet();
			}
		}
	}
}
