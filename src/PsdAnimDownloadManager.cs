/*
 * Downloads PSD animation materials and reads the animation JSON files they provide.
 * DownPsdAnimDatas requests the material list for the PSD_ANIM group. Each material that needs
 * fetching is downloaded and its folder copied into animDir. The getters scan animDir once on
 * first use and return JSON data sorted into "anim" and "build" lists that are kept in static
 * fields.
 */
using ObsaTo;
using MaterialDownload;
using System;
using System.Collections.Generic;
using System.IO;
using CustomHuman;
using UnityEngine;
using AppMain;

public class PsdAnimDownloadManager {
    public static string animDir = FilePath.DataPath + "/PsdAnim/";

    /// <summary>
    /// The four lists are filled together by InitFilesPath. Each name list matches its data list
    /// index for index.
    /// </summary>
    private static List<string> animPaths;
    private static List<string> buildPaths;
    private static List<AnimInfo> animDatas;
    private static List<AnimInfo> buildDatas;

    public static void DownPsdAnimDatas() {
        DownInitDatas(MaterialGroupType.PSD_ANIM);
    }

    static void DownInitDatas(MaterialGroupType groupType)
    {
        AppManager.MDManager.DownloadGroupMaterialsInfo(groupType, MaterialKpnType.FENTARO_APP_LIVE_PC,
            (detailInfos) =>
            {
                if (detailInfos != null)
                {
                    string itemTypeStr = groupType.ToString();
                    foreach (var item in detailInfos.materialList)
                    {
                        if (IsResNeedDownload(item.id))
                        {
                            DownloadData(item.id);
                        }
                    }
                }
            });
    }

    /// <summary>
    /// When animDir does not exist yet, every material in the group is downloaded, whether or not
    /// it has an update.
    /// </summary>
    static bool IsResNeedDownload(int id)
    {
        // 资源目录不存在
        if (!Directory.Exists(animDir))
        {
            return true;
        }
        // 有更新
        if (AppManager.MDManager.IsHaveUpdate(id, MaterialItemType.RES))
        {
            return true;
        }

        return false;
    }

    // 下载资源并复制到animDir
    static void DownloadData(int id)
    {
        // The folder is copied only when the download succeeded and its local path exists.
        // Otherwise the callback does nothing.
        AppManager.MDManager.StartDownload(id, MaterialItemType.RES, MaterialKpnType.FENTARO_APP_LIVE_PC,
            (int downloadId, bool isSuccess, bool isDownload) =>
            {
                string itemPath = AppManager.MDManager.GetDataPath(id);
                if (isSuccess && Directory.Exists(itemPath)) {
                    FileUtils.CopyFolder(itemPath, animDir);
                }
            }, null);
    }

    public static List<string> GetAnimFilesInPath()
    {
        // The first call to any getter scans the directory for all four lists. Later calls return
        // the same lists without rescanning.
        if (animPaths == null) InitFilesPath();
        return animPaths;
    }

    public static List<AnimInfo> GetAnimDatasInPath()
    {
        if (animDatas == null) InitFilesPath();
        return animDatas;
    }

    public static List<string> GetBuildFilesInPath()
    {
        if (buildPaths == null) InitFilesPath();
        return buildPaths;
    }

    public static List<AnimInfo> GetBuildDatasInPath()
    {
        if (buildDatas == null) InitFilesPath();
        return buildDatas;
    }

    static void InitFilesPath()
    {
        animPaths = new List<string>();
        buildPaths = new List<string>();
        animDatas = new List<AnimInfo>();
        buildDatas = new List<AnimInfo>();
        // If animDir is missing, all four lists stay empty and are still cached.
        if (Directory.Exists(animDir))
        {
            DirectoryInfo root = new DirectoryInfo(animDir);
            foreach (var item in root.GetFileSystemInfos())
            {
                if (item.Extension == ".json")
                {
                    // A name containing both "anim" and "build" goes only into the anim lists.
                    // JSON files matching neither word are skipped.
                    if (item.Name.Contains("anim"))
                    {
                        animPaths.Add(item.Name);
                        animDatas.Add(GetAnimInfoDataFromPath(item.FullName));
                    }
                    else if (item.Name.Contains("build"))
                    {
                        buildPaths.Add(item.Name);
                        buildDatas.Add(GetAnimInfoDataFromPath(item.FullName));
                    }
                }
            }
        }
    }

    static AnimInfo GetAnimInfoDataFromPath(string path) {
        return JsonUtility.FromJson<AnimInfo>(File.ReadAllText(path));
    }

}
