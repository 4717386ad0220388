/*
 * Keeps caller-owned lists of downloadable material data in step with a server-side material
 * group, and fetches their icons and resource folders through AppManager.MDManager. DownGroupDatas
 * hands the list to a new DownloadClass, which reconciles it with the group's material info, then
 * downloads icons that are missing or outdated and reports once through the download callback.
 * DownloadData fetches one item's resources, offers a retry dialog on failure, and when new
 * content arrived loads its Data.json into the list. Lists are changed in place, so callers see
 * every addition, replacement and removal.
 */
using AppMain;
using ObsaTo;
using MaterialDownload;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AppSceneDownloadManager
{
    public SceneDownloadManager SceneDownloadManager = new SceneDownloadManager();
    public DecorationDownloadManager DecorationDownloadManager = new DecorationDownloadManager();
    public EventDecorationDownloadManager EventDecorationDownloadManager = new EventDecorationDownloadManager();

    /// <summary>
    /// Each call gets its own DownloadClass, so separate group requests keep separate counters and
    /// callbacks.
    /// </summary>
    public void DownGroupDatas<T>(MaterialGroupType groupType, List<T> dataList, Action<bool> requestCallBack, Action<bool> downloadCallBack) where T : class, IDownloadData, new()
    {
        DownloadClass<T> downloadClass = new DownloadClass<T>();
        downloadClass.Init(dataList);
        downloadClass.DownInitDatas(groupType, requestCallBack, downloadCallBack);
    }
    public bool IsResNeedDownload<T>(T t) where T : class, IDownloadData, new()
    {
        // True when the item has never been downloaded or the resource part has an update.
        return !t.IsDownloadData() || AppManager.MDManager.IsHaveUpdate(t.GetDownloadId(), MaterialItemType.RES);
    }
    public void DownloadData<T>(int id, List<T> dataList, Action<int, bool> finishCallBack) where T : class, IDownloadData
    {
        AppManager.MDManager.StartDownload(id, MaterialItemType.RES, MaterialKpnType.FENTARO_APP_LIVE_PC, (int downloadId, bool isSuccess, bool isDownload) =>
        {
            if (!isSuccess)
            {
                // Retrying calls DownloadData again with the same arguments, so finishCallBack
                // fires only once the user cancels or a later attempt ends.
                messageBox_manager.getDoubleButton("下载失败", "网络异常，下载素材失败，请手动重试", "重新加载", "取消", () =>
                {
                    messageBox_manager.Close();
                    DownloadData(id, dataList, finishCallBack);
                }, () =>
                {
                    finishCallBack(id, isSuccess);
                    messageBox_manager.Close();
                }, true);
                return;
            }
            string path = AppManager.MDManager.GetDataPath(id);
            // If no folder or no matching list entry exists, success is reported without reading
            // any data.
            if (!Directory.Exists(path))
            {
                finishCallBack(id, isSuccess);
                return;
            }
            if (dataList.Find((T f) => f.GetDownloadId() == id) == null)
            {
                finishCallBack(id, isSuccess);
                return;
            }
            // Data.json is only read when this call actually downloaded content; otherwise the
            // list entry is left as it is.
            if (isDownload)
            {
                string jsonPath = path + "/Data.json";
                T data = null;
                if (File.Exists(jsonPath))
                {
                    string jsonStr = File.ReadAllText(jsonPath);
                    data = JsonUtility.FromJson<T>(jsonStr);
                    data.SetDownloadId(id);
                }
                if (data != null)
                {
                    int index = dataList.FindIndex((T f) => f.GetDownloadId() == id);
                    if (index == -1)
                    {
                        dataList.Add(data);
                    }
                    else
                    {
                        dataList[index] = data;
                    }
                    // The downloaded folder is copied into the directory that the deserialized
                    // data reports for itself.
                    FileUtils.CopyFolder(path, data.GetDir());
                }
            }
            finishCallBack(id, isSuccess);
        }, null);
    }

    /// <summary>
    /// Holds the list and completion callback for one group request, across the asynchronous info
    /// and icon callbacks.
    /// </summary>
    private class DownloadClass<T> where T : class, IDownloadData, new()
    {
        Action<bool> m_DownInitDatasCallback;
        /// <summary>
        /// Counts icon downloads still outstanding; DownloadAllIconCallBack decrements it.
        /// </summary>
        int downloadIconCount = 0;
        List<T> dataList;
        public void Init(List<T> list)
        {
            dataList = list;
        }

        public void DownInitDatas(MaterialGroupType groupType, Action<bool> requestCallBack, Action<bool> downloadCallBack)
        {
            m_DownInitDatasCallback = downloadCallBack;
            AppManager.MDManager.DownloadGroupMaterialsInfo(groupType, MaterialKpnType.FENTARO_APP_LIVE_PC, (MaterialDownloadDetailInfo detailInfos) =>
            {
                if (detailInfos != null)
                {
                    var groupStr = groupType.ToString();

                    // Reconciles the list with the server: with local ids {1,2} and server ids
                    // {2,3}, entry 1 has its cache deleted and is removed, and a new entry for 3
                    // is created from its id and name, leaving {2,3}.
                    var listId = detailInfos.materialList.Select(f => f.id);
                    var delDatas = dataList.FindAll(f => !listId.Contains(f.GetDownloadId()));
                    for (int i = 0; i < delDatas.Count; i++)
                    {
                        var delData = delDatas[i];
                        delData.DelCache();
                        dataList.Remove(delData);
                    }
                    foreach (var info in detailInfos.materialList)
                    {
                        if (dataList.Find(f => f.GetDownloadId() == info.id) == null)
                        {
                            T data = new T();
                            data.SetValue(info.id, info.name);
                            dataList.Add(data);
                        }
                    }
                    requestCallBack(true);
                    DownloadIcons();
                }
                else
                {
                    // Without group info, all local entries and their caches are dropped; the
                    // request is reported as failed, but the download step as finished.
                    foreach (var data in dataList)
                    {
                        data.DelCache();
                    }
                    dataList.Clear();
                    requestCallBack(false);
                    m_DownInitDatasCallback(true);
                }
            });
        }

        public void DownloadIcons()
        {
            List<T> hotDatas = new List<T>();
            foreach (var data in dataList)
            {
                // Same test as IsResNeedDownload, but for the icon part.
                if (!data.IsDownloadData() || AppManager.MDManager.IsHaveUpdate(data.GetDownloadId(), MaterialItemType.ICON))
                {
                    hotDatas.Add(data);
                }
            }
            if (hotDatas.Count > 0)
            {
                downloadIconCount = hotDatas.Count;
                for (int i = 0; i < hotDatas.Count; i++)
                {
                    AppManager.MDManager.StartDownload(hotDatas[i].GetDownloadId(), MaterialItemType.ICON, MaterialKpnType.FENTARO_APP_LIVE_PC, DownloadIconCallBack, null);
                }
            }
            else
            {
                DownloadAllIconCallBack();
            }
        }

        /// <summary>
        /// A failed icon reports false right away and does not decrement the counter.
        /// </summary>
        public void DownloadIconCallBack(int id, bool isSuccess, bool isDownload)
        {
            if (!isSuccess)
            {
                m_DownInitDatasCallback(false);
            }
            else
            {
                DownloadAllIconCallBack();
            }
        }
        public void DownloadAllIconCallBack()
        {
            // With no icons to fetch the counter goes from 0 to -1, so completion is reported
            // immediately; with 3 icons, the third success brings it to 0.
            if (--downloadIconCount <= 0)
            {
                m_DownInitDatasCallback(true);
            }
        }
    }
}
