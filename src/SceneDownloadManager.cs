/// <summary>
/// Downloads of stage scenes, held by AppSceneDownloadManager beside the decoration managers; nothing calls a
/// member of it yet.
/// </summary>
public class SceneDownloadManager
{
}
