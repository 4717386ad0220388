using UnityEngine;

/// <summary>
/// Path roots. AssetsPath (the packaged read-only files) ends with a slash; DataPath (the user's data, shared by
/// the programs) and DownloadPath do not.
/// </summary>
public static class FilePath
{
    public static string AssetsPath { get { return Application.streamingAssetsPath + "/"; } }

    public static string DataPath { get { return Application.persistentDataPath; } }

    public static string DownloadPath { get { return DataPath + "/MaterialData"; } }

    public static string TempPath { get { return Application.temporaryCachePath + "/"; } }

    public static string bundlePath { get { return AssetsPath + "AssetBundles/"; } }

    public static string YkitWorkDir { get { return DataPath + "/YkitWork"; } }
}
