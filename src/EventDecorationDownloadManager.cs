/*
 * Mirrors the plain decoration download flow, but works on SceneData.data.eventDecorations with
 * EventDecoration entries. DownGroupDatas hands each refresh to a new DownloadClass. That class
 * syncs the list with the server's material group: it removes and clears cache for ids that are
 * gone, adds placeholders for new ids, and sorts by group order. It reports the request result,
 * then reports the combined icon download result. DownloadData pulls one resource, replaces the
 * matching entry with the one described in its Data.json, and copies the files into that entry's
 * directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AppMain;
using ObsaTo;
using UnityEngine;

public class EventDecorationDownloadManager
{
    /// <summary>
    /// A separate DownloadClass per call keeps each refresh's counter and final callback
    /// independent.
    /// </summary>
    public void DownGroupDatas(MaterialGroupType groupType, Action<bool> requestCallBack, Action<bool> downloadCallBack)
    {
        DownloadClass class_DownloadClass = new DownloadClass();
        class_DownloadClass.DownInitDatas(groupType, requestCallBack, downloadCallBack);
    }

    /// <summary>
    /// Needs a download when no local data exists or MDManager reports a resource update for the
    /// id.
    /// </summary>
    public bool IsResNeedDownload(EventDecoration t)
    {
        return !t.IsDownloadData() || AppManager.MDManager.IsHaveUpdate(t.GetDownloadId(), MaterialItemType.RES);
    }

    /// <summary>
    /// On failure, finishCallBack runs only if the user cancels. Retrying calls this method again,
    /// which reports in its place.
    /// </summary>
    public void DownloadData(int id, Action<int, bool> finishCallBack)
    {
        AppManager.MDManager.StartDownload(id, MaterialItemType.RES, MaterialKpnType.FENTARO_APP_LIVE_PC, delegate(int downloadId, bool isSuccess, bool isDownload)
        {
            if (!isSuccess)
            {
                // The first action closes the dialog and retries the download. The second reports
                // failure and then closes.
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
            // A missing data directory or an unknown id still reports success, with no change to
            // the list.
            var path = AppManager.MDManager.GetDataPath(id);
            if (!Directory.Exists(path))
            {
                finishCallBack(id, isSuccess);
                return;
            }
            var accessory = SceneData.data.eventDecorations.Find(f => f.GetDownloadId() == id);
            if (accessory == null)
            {
                finishCallBack(id, isSuccess);
                return;
            }

            // The entry is rebuilt only after an actual download. Data already current leaves the
            // existing entry in place.
            if (isDownload)
            {
                var filePath = path + "/Data.json";
                EventDecoration tempAccessory = null;
                if (File.Exists(filePath))
                {
                    var str = File.ReadAllText(filePath);
                    tempAccessory = JsonUtility.FromJson<EventDecoration>(str);
                    // The parsed entry takes the requested id, so lookups by GetDownloadId resolve
                    // to it.
                    tempAccessory.SetDownloadId(id);
                }
                if (tempAccessory != null)
                {
                    // Replacing at the found index keeps the sorted order. Appending happens only
                    // when the id is absent.
                    var index = SceneData.data.eventDecorations.FindIndex(f => f.GetDownloadId() == id);
                    if (index == -1)
                    {
                        SceneData.data.eventDecorations.Add(tempAccessory);
                    }
                    else
                    {
                        SceneData.data.eventDecorations[index] = tempAccessory;
                    }
                    // Moves the downloaded files into the directory the new entry names.
                    FileUtils.CopyFolder(path, tempAccessory.GetDir());
                }
            }
            finishCallBack(id, isSuccess);
        });
    }

    /// <summary>
    /// Per-refresh state: the completion callback and the count of pending icon downloads.
    /// </summary>
    private class DownloadClass
    {
        private Action<bool> m_DownInitDatasCallback;
        private int downloadIconCount;

        public void DownInitDatas(MaterialGroupType groupType, Action<bool> requestCallBack, Action<bool> downloadCallBack)
        {
            // Kept in a field because the icon callbacks run later.
            m_DownInitDatasCallback = downloadCallBack;
            AppManager.MDManager.DownloadGroupMaterialsInfo(groupType, MaterialKpnType.FENTARO_APP_LIVE_PC, delegate(MaterialDownload.MaterialDownloadDetailInfo detailInfos)
            {
                if (detailInfos != null)
                {
                    var groupId = AppManager.MDManager.GetGroupId(groupType);
                    var group = AppManager.MDManager.GetGroupMaterials(groupId);
                    // Missing group data gives request false and completion true, and the list
                    // stays as it was.
                    if (group == null)
                    {
                        requestCallBack(false);
                        m_DownInitDatasCallback(true);
                        return;
                    }
                    var matList = group.material.ToList();
                    var listId = detailInfos.materialList.Select(f => f.id);
                    // Entries whose id the server list does not contain are cleared from cache and
                    // removed. listId is evaluated again on each Contains.
                    var needDelDecorations = SceneData.data.eventDecorations.FindAll(f => !listId.Contains(f.GetDownloadId()));
                    for (int i = 0; i < needDelDecorations.Count; i++)
                    {
                        var needDelDecoration = needDelDecorations[i];
                        needDelDecoration.DelCache();
                        SceneData.data.eventDecorations.Remove(needDelDecoration);
                    }
                    // Ids not yet present get a placeholder holding only id and name.
                    foreach (var info in detailInfos.materialList)
                    {
                        if (SceneData.data.eventDecorations.Find(f => f.GetDownloadId() == info.id) == null)
                        {
                            var accessory = new EventDecoration();
                            accessory.SetValue(info.id, info.name);
                            SceneData.data.eventDecorations.Add(accessory);
                        }
                    }
                    // Sorts by index in group.material; ids absent there get -1 and go first. For
                    // example, matList [4,8] orders entries 8,4 as 4,8.
                    SceneData.data.eventDecorations.Sort(delegate(EventDecoration a, EventDecoration b)
                    {
                        var i1 = matList.FindIndex(f => f.id == a.GetDownloadId());
                        var i2 = matList.FindIndex(f => f.id == b.GetDownloadId());
                        return i1.CompareTo(i2);
                    });
                    // Request success is reported before the icon stage begins.
                    requestCallBack(true);
                    DownloadIcons();
                    return;
                }
                // A failed request clears every entry's cache and empties the list, then reports
                // request false and completion true.
                foreach (var accessory in SceneData.data.eventDecorations)
                {
                    accessory.DelCache();
                }
                SceneData.data.eventDecorations.Clear();
                requestCallBack(false);
                m_DownInitDatasCallback(true);
            });
        }

        /// <summary>
        /// Queues icons for entries without data or with an icon update. With none queued, the
        /// direct DownloadAllIconCallBack call takes the counter below zero and reports true.
        /// </summary>
        public void DownloadIcons()
        {
            var accessories = new List<EventDecoration>();
            foreach (var accessory in SceneData.data.eventDecorations)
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
            // Set before starting the downloads. With 2 icons, two successes take it 2→1→0 and
            // fire true once.
            downloadIconCount = accessories.Count;
            foreach (var accessory in accessories)
            {
                AppManager.MDManager.StartDownload(accessory.GetDownloadId(), MaterialItemType.ICON, MaterialKpnType.FENTARO_APP_LIVE_PC, DownloadIconCallBack);
            }
        }

        /// <summary>
        /// A failure reports false right away without decrementing, so the remaining successes
        /// cannot bring the count to zero.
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
