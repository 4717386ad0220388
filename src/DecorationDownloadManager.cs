/*
 * Keeps the saved list SceneData.data.downloadDecorations in step with a server material group,
 * and downloads the icon and resource files for its entries. DownGroupDatas creates a new
 * DownloadClass, which fetches the group info and removes entries that the server no longer lists.
 * It then adds placeholder entries for new ids, sorts the list into group order, reports through
 * requestCallBack, and finally starts icon downloads whose overall result goes to
 * downloadCallBack. DownloadData fetches a single entry's resource, swaps that entry for one
 * parsed from the downloaded Data.json, and copies the files into the entry's directory. Both
 * paths run inside MDManager callbacks and touch the same scene list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AppMain;
using ObsaTo;
using UnityEngine;

public class DecorationDownloadManager
{
    /// <summary>
    /// Each call gets its own DownloadClass, so the icon counter and stored callback of one group
    /// refresh are kept apart from those of any other call.
    /// </summary>
    public void DownGroupDatas(MaterialGroupType groupType, Action<bool> requestCallBack, Action<bool> downloadCallBack)
    {
        DownloadClass class_DownloadClass = new DownloadClass();
        class_DownloadClass.DownInitDatas(groupType, requestCallBack, downloadCallBack);
    }

    /// <summary>
    /// True when the entry has no local data yet, or when MDManager reports a newer resource for
    /// its download id.
    /// </summary>
    public bool IsResNeedDownload(DownloadDecoration t)
    {
        return !t.IsDownloadData() || AppManager.MDManager.IsHaveUpdate(t.GetDownloadId(), MaterialItemType.RES);
    }

    /// <summary>
    /// On success finishCallBack gets (id, true). On failure it is called only when the user picks
    /// cancel. Retry calls this method again with the same arguments.
    /// </summary>
    public void DownloadData(int id, Action<int, bool> finishCallBack)
    {
        AppManager.MDManager.StartDownload(id, MaterialItemType.RES, MaterialKpnType.FENTARO_APP_LIVE_PC, delegate(int downloadId, bool isSuccess, bool isDownload)
        {
            if (!isSuccess)
            {
                // The dialog's first action closes it and restarts the whole download. The second
                // action reports failure to the caller, then closes the dialog.
                messageBox_manager.getDoubleButton("下载失败", "网络异常，下载素材失败，请手动重试", "重新加载", "取消", delegate
                    {
                        messageBox_manager.Close();
                        DownloadData(id, finishCallBack);
                    }, delegate
                    {
                        finishCallBack(id, isSuccess);
                        messageBox_manager.Close();
                    }, true);
                return;
            }
            // A success that has no data directory, or whose id is not in the scene list, is still
            // reported as success and leaves the list unchanged.
            var path = AppManager.MDManager.GetDataPath(id);
            if (!Directory.Exists(path))
            {
                finishCallBack(id, isSuccess);
                return;
            }
            var accessory = SceneData.data.downloadDecorations.Find(f => f.GetDownloadId() == id);
            if (accessory == null)
            {
                finishCallBack(id, isSuccess);
                return;
            }

            // Data.json is read again only after a real download. If the files were already
            // current, the existing entry stays as it is.
            if (isDownload)
            {
                var filePath = path + "/Data.json";
                DownloadDecoration tempAccessory = null;
                if (File.Exists(filePath))
                {
                    var str = File.ReadAllText(filePath);
                    tempAccessory = JsonUtility.FromJson<DownloadDecoration>(str);
                    // The id is set from the request, so later lookups by GetDownloadId find this
                    // new entry.
                    tempAccessory.SetDownloadId(id);
                }
                if (tempAccessory != null)
                {
                    // Replacing in place keeps the group order that DownInitDatas sorted. The
                    // entry is appended only when its id is not found.
                    var index = SceneData.data.downloadDecorations.FindIndex(f => f.GetDownloadId() == id);
                    if (index == -1)
                    {
                        SceneData.data.downloadDecorations.Add(tempAccessory);
                    }
                    else
                    {
                        SceneData.data.downloadDecorations[index] = tempAccessory;
                    }
                    // Copies the downloaded folder from MDManager's data path into the directory
                    // that the new entry reports.
                    FileUtils.CopyFolder(path, tempAccessory.GetDir());
                }
            }
            finishCallBack(id, isSuccess);
        });
    }

    /// <summary>
    /// Holds the state of one group refresh: the final callback, and the number of icon downloads
    /// still outstanding.
    /// </summary>
    private class DownloadClass
    {
        private Action<bool> m_DownInitDatasCallback;
        private int downloadIconCount;

        public void DownInitDatas(MaterialGroupType groupType, Action<bool> requestCallBack, Action<bool> downloadCallBack)
        {
            // Stored because the icon callbacks invoke it later, after this method has returned.
            m_DownInitDatasCallback = downloadCallBack;
            AppManager.MDManager.DownloadGroupMaterialsInfo(groupType, MaterialKpnType.FENTARO_APP_LIVE_PC, delegate(MaterialDownload.MaterialDownloadDetailInfo detailInfos)
            {
                // A null detail info skips to the block at the end, which clears the whole list.
                if (detailInfos != null)
                {
                    var groupId = AppManager.MDManager.GetGroupId(groupType);
                    var group = AppManager.MDManager.GetGroupMaterials(groupId);
                    // With no group data, the request is reported as failed but the download stage
                    // as finished (true), and the list is left untouched.
                    if (group == null)
                    {
                        requestCallBack(false);
                        m_DownInitDatasCallback(true);
                        return;
                    }
                    var matList = group.material.ToList();
                    var listId = detailInfos.materialList.Select(f => f.id);
                    // listId is a lazy query, so each Contains walks materialList again. Entries
                    // whose id is absent from it lose their cache and are removed.
                    var needDelDecorations = SceneData.data.downloadDecorations.FindAll(f => !listId.Contains(f.GetDownloadId()));
                    for (int i = 0; i < needDelDecorations.Count; i++)
                    {
                        var needDelDecoration = needDelDecorations[i];
                        needDelDecoration.DelCache();
                        SceneData.data.downloadDecorations.Remove(needDelDecoration);
                    }
                    foreach (var info in detailInfos.materialList)
                    {
                        // New ids get a placeholder that holds only id and name. Its files arrive
                        // later through DownloadIcons and DownloadData.
                        if(SceneData.data.downloadDecorations.Find(f => f.GetDownloadId() == info.id) == null)
                        {
                            var accessory = new DownloadDecoration();
                            accessory.SetValue(info.id, info.name);
                            SceneData.data.downloadDecorations.Add(accessory);
                        }
                    }
                    // Orders the list by each id's position in group.material, so ids [7,3,9]
                    // there turn entries 9,3,7 into 7,3,9. Ids missing from matList get -1 and
                    // sort first.
                    SceneData.data.downloadDecorations.Sort(delegate(DownloadDecoration a, DownloadDecoration b)
                        {
                            var i1 = matList.FindIndex(f => f.id == a.GetDownloadId());
                            var i2 = matList.FindIndex(f => f.id == b.GetDownloadId());
                            return i1.CompareTo(i2);
                        });
                    // Request success is reported before the icon downloads begin.
                    requestCallBack(true);
                    DownloadIcons();
                    return;
                }
                // Request failure: every entry's cache is deleted and the list is cleared. The
                // download stage still reports true.
                foreach (var accessory in SceneData.data.downloadDecorations)
                {
                    accessory.DelCache();
                }
                SceneData.data.downloadDecorations.Clear();
                requestCallBack(false);
                m_DownInitDatasCallback(true);
            });
        }

        /// <summary>
        /// Picks out entries that lack data or have an icon update. When there are none,
        /// DownloadAllIconCallBack is called directly: the counter drops from 0 to -1 and true is
        /// reported.
        /// </summary>
        public void DownloadIcons()
        {
            var accessories = new List<DownloadDecoration>();
            foreach (var accessory in SceneData.data.downloadDecorations)
            {
                if (!accessory.IsDownloadData() || AppManager.MDManager.IsHaveUpdate(accessory.GetDownloadId(), MaterialItemType.ICON))
                {
                    accessories.Add(accessory);
                }
            }
            if (accessories.Count <= 0)
            {
                DownloadAllIconCallBack();
                return;
            }
            // The counter is set before any download starts. With 3 icons, the third success
            // brings it to 0 and fires true once.
            downloadIconCount = accessories.Count;
            foreach (var accessory in accessories)
            {
                AppManager.MDManager.StartDownload(accessory.GetDownloadId(), MaterialItemType.ICON, MaterialKpnType.FENTARO_APP_LIVE_PC, DownloadIconCallBack);
            }
        }

        /// <summary>
        /// Only successes decrement the counter. Each failure reports false immediately, so after a
        /// failure the count stops short of zero and true is not reported.
        /// </summary>
        public void DownloadIconCallBack(int id, bool isSuccess, bool isDownload)
        {
            if (isSuccess)
            {
                DownloadAllIconCallBack();
                return;
            }
            m_DownInitDatasCallback(false);
        }

        public void DownloadAllIconCallBack()
        {
            --downloadIconCount;
            if (downloadIconCount <= 0)
            {
                m_DownInitDatasCallback(true);
            }
        }
    }
}
