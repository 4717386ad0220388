namespace AppMain
{
	/// <summary>
	/// A downloadable material (scene or decoration) that AppSceneDownloadManager keeps in step with the server.
	/// </summary>
	public interface IDownloadData
	{
		int GetDownloadId();
		void SetDownloadId(int id);
		void SetValue(int id, string name);
		bool IsDownloadData();
		string GetDir();
		void DelCache();
	}
}
