/*
 * Extends a placed decoration config with an in-memory progress counter and a lookup of the event
 * decoration it refers to.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using Newtonsoft.Json;
using AppMain;

namespace AppMain
{
	/// <summary>
	/// 活动贴纸卡的配置项
	/// </summary>
	public class EventDecConfig : DecConfig
	{
		public int index;

		string path = FilePath.DataPath + "/" + "EventDecProgress.json";

		/// <summary>
		/// 当前活动的进度
		/// </summary>
		float curProess = 0;

		public Action OnFinish;

		public void AddProgress(float value)
		{
			// Progress only accumulates in memory here and marks the config dirty.
			curProess += value;
			isDirty = true;
		}

		public void SaveUserProgress()
		{
			if (isDirty)
			{
				isDirty = false;
			}
		}

		private bool isDirty;

		/// <summary>
		/// 获取所对应的舞美信息
		/// </summary>
		/// <returns></returns>
		public Decoration GetEventDec()
		{
			// Returns null unless decId resolves to an EventDecoration.
			var dec = SceneData.data.FindDecItem(decId);
			if (dec != null && dec is EventDecoration)
			{
				return dec;
			}
			return null;
		}
	}
}
