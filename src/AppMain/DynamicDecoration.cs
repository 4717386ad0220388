/*
 * Describes an event decoration that advances through stages, each DecMats entry giving a stage
 * id, the progress span it covers and its media file; list order defines the stage sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AppMain
{
	/// <summary>
	/// 活动动态贴纸卡的信息
	/// </summary>
	[System.Serializable]
	public class EventDecoration : DownloadDecoration
	{
		/// <summary>
		/// 本活动所需的推荐值
		/// </summary>
		public float like;
		public float comment;
		public float giftFree;
		public float giftToll;

		public List<DecMats> decMats = new List<DecMats>();

		/// <summary>
		/// 活动已经完成的推荐值
		/// </summary>
		public float FinishSum
		{
			get
			{
				// Adds every stage's finish value; 0 when the list is empty.
				return decMats.Select(f => f.finish).Sum();
			}
		}

		/// <summary>
		/// 阶梯的阶段数
		/// </summary>
		public int StageCount
		{
			get
			{
				return decMats.Count;
			}
		}

		public EventDecoration() { }

		public EventDecoration(int downloadId, string name)
		{
			this.downloadId = downloadId; this.id = name;
		}

		/// <summary>
		/// 获取此阶段的图片路径
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public string GetDecMatPath(int index)
		{
			return dir + decMats.FirstOrDefault(f => f.id == index).GetMediaPath();
		}

		/// <summary>
		/// 获取当前的阶段
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public int GetStageIndex(float value)
		{
			// Example: finish 10, 20, 30 with ids 1, 2, 3 and value 15: the running total is 10,
			// then 30, so id 2 is returned; value 10 also gives id 2, as the test is strict.
			float temp = 0;
			for (int i = 0; i < decMats.Count; i++)
			{
				temp += decMats[i].finish;
				if (value < temp)
				{
					return decMats[i].id;
				}
			}
			// Values at or beyond the total map to the last stage; an empty list makes Last throw.
			return decMats.Last().id;
		}

	}

	/// <summary>
	/// 贴纸卡的阶段项
	/// </summary>
	[Serializable]
	public class DecMats
	{
		public int id;
		public float finish;
		/// <summary>
		/// 素材类型
		/// </summary>
		public string mediaType = Decoration.DecMediaType.Picture.ToString();
		/// <summary>
		/// 获取素材的存储位置默认为.png
		/// </summary>
		/// <returns></returns>
		public string GetMediaPath()
		{
			// For example, id 2 with Gif gives /back2.gif, and unknown types give .png.
			string str = "/back" + id;
			if (mediaType == Decoration.DecMediaType.Webp.ToString())
			{
				return str + ".webp";
			}
			else if (mediaType == Decoration.DecMediaType.Gif.ToString())
			{
				return str + ".gif";
			}
			else if (mediaType == Decoration.DecMediaType.Mov.ToString())
			{
				return str + ".mov";
			}
			else { return str + ".png"; }
		}
	}
}
