/*
 * Gives a scene the same download bookkeeping as a downloaded decoration: downloadId locates its
 * cached data folder and icon through AppManager.MDManager.
 */
using System;
using System.IO;

namespace AppMain
{
	/// <summary>
	/// 下载的场景信息
	/// </summary>
	[System.Serializable]
	public class DownloadScene : Scene, IDownloadData
	{
		public int downloadId;

		public DownloadScene() { }

		public DownloadScene(int downloadId, string name)
		{
			this.downloadId = downloadId;
			// Unlike the decoration variant, the name argument goes into name.
			this.name = name;
		}

		#region IDownloadData

		public int GetDownloadId()
		{
			return downloadId;
		}

		public void SetDownloadId(int id)
		{
			this.downloadId = id;
		}

		public void SetValue(int id, string name)
		{
			this.downloadId = id;
			this.name = name;
		}

		public bool IsDownloadData()
		{
			var dir = AppManager.MDManager.GetDataPath(downloadId);
			return Directory.Exists(dir);
		}

		public string GetIcon()
		{
			string icon = AppManager.MDManager.GetDataIconPath(downloadId) + "Icon_" + downloadId + ".png";
			return icon;
		}

		public string GetDir()
		{
			// Returns the dir inherited from Scene, which is separate from the download data path
			// used by IsDownloadData and DelCache.
			return dir;
		}

		public void DelCache()
		{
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
		#endregion

	}
}
