/*
 * Brings the resource packages of custom human roles up to date and copies the downloaded folders
 * into the local male or female resource roots. DataVerUpdate starts two parallel tracks for roles
 * flagged IsFaceBuild with version below 4. The first downloads the resources matched by component
 * name. The second asks for the female and male fbx group lists and downloads every fbx in them.
 * Each track sets its own flag, and whichever finishes second runs VerUpdate, which refreshes the
 * role components, saves the role JSON and invokes the stored callback. Separate entry points
 * check one role's resources (CheckWelteriaResUpdate), run a one-at-a-time background queue with
 * male or female priority, and refresh a group's resource list and thumbnails through the nested
 * DownloadClass.
 */
using AppMain;
using ObsaTo;
using MaterialDownload;
using PureMVC.Patterns;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace CustomHuman
{

    /// <summary>
    /// 换装小人下载管理
    /// </summary>
    public class CustomHumanDownloadManager
    {
        /// <summary>
        /// Resources still outstanding in the version update; successful downloads remove their
        /// entries, and an empty list means the resource track is done.
        /// </summary>
        private List<FBDownloadRes> updateResList = new List<FBDownloadRes>();
        /// <summary>
        /// Roles chosen by DataVerUpdate; VerUpdate rewrites their components once both tracks
        /// finish.
        /// </summary>
        private List<CustomRole> updateRoleList = new List<CustomRole>();

        /// <summary>
        /// resSucc and fbxSucc are only ever set to true, by CheckResCompleted and
        /// CheckFbxCompleted; VerUpdate runs from whichever of the two sees both true.
        /// </summary>
        private bool resSucc;
        private bool fbxSucc;

        /// <summary>
        /// fbxCount is the number of fbx downloads started and not yet reported back; fbxGroupCount
        /// is the number of group list requests still unanswered.
        /// </summary>
        private int fbxCount;
        private int fbxGroupCount;
        /// <summary>
        /// Kept because completion arrives later through download callbacks; VerUpdate invokes it,
        /// or DataVerUpdate does directly when nothing needs updating.
        /// </summary>
        private System.Action OnUpdateCompleted;

        /// <summary>
        /// Counters for CheckWelteriaResUpdate: how many downloads it started and how many of them
        /// have called back.
        /// </summary>
        private static int updateResCount;
        private static int updateResSignal;
        /// <summary>
        /// 检查版本升级
        /// </summary>
        public void DataVerUpdate(System.Action UpdateCallBack = null)
        {
            OnUpdateCompleted = UpdateCallBack;
            // Both data sets are loaded from JSON first because the role filter and the resource
            // match below read them.
            CustomRoleData.Json2Instance();
            FBDownLoadData.DownloadJson2Instance();

            // 取出需要升级的数据列表
            updateRoleList = CustomRoleData.data.roles.FindAll(f => f.IsFaceBuild && f.version < 4);
            //首先需要收集换装小人的ID列表
            List<string> comNames = GetList(updateRoleList);
            //通过换装小人的ID列表获取换装小人的可更新信息，进行更新
            updateResList = new List<FBDownloadRes>(FBDownLoadData.data.downicons.Where(f => comNames.Contains(f.name)));
            if (updateResList.Count > 0)
            {
                LoadingSceneUI.GetInstance().UploadDone(false);

                // i advances only when an entry is kept, because RemoveAt shifts the next entry
                // into slot i. For [A, B, C] with B already current: A is downloaded and i becomes
                // 1, B is removed so C moves to index 1, then C is downloaded and i becomes 2.
                for (int i = 0; i < updateResList.Count;)
                {
                    FBDownloadRes res = updateResList[i];
                    if (IsResNeedDownload(res))
                    {
                        DownloadData(res.downloadId, res.IsMaleRes(), DataVerDownloadCompleted);
                        i++;
                    }
                    else
                    {
                        updateResList.RemoveAt(i);
                    }
                }
                // This call covers the case where every matched resource was current and removed
                // above, so no download callback would ever set resSucc.
                CheckResCompleted();
                // The counter is set to 2 before either request goes out, so CheckFbxCompleted
                // cannot see zero until both group callbacks have run.
                fbxGroupCount = 2;
                AppManager.MDManager.DownloadGroupMaterialsInfo(MaterialGroupType.WELTERIA_RES_ELSE
                    , MaterialKpnType.FENTARO_APP_LIVE_PC, DownloadFbxCallBack);
                AppManager.MDManager.DownloadGroupMaterialsInfo(MaterialGroupType.WELTERIA_MALE_RES_ELSE
                    , MaterialKpnType.FENTARO_APP_LIVE_PC, DownloadMaleFbxCallBack);

            }
            else
            {
                //加载执行回调
                OnUpdateCompleted?.Invoke();
            }
        }
        /// <summary>
        /// 数据版本检查更新下载完成逻辑
        /// </summary>
        /// <param name="id"></param>
        /// <param name="isSuccess"></param>
        private void DataVerDownloadCompleted(int id, bool isSuccess)
        {
            if (isSuccess)
            {
                // Matches by downloadId, so every entry sharing the finished id is removed at
                // once.
                updateResList.RemoveAll(f => f.downloadId == id);
                CheckResCompleted();
            }
            else
            {
                // This dialog appears only after the user has cancelled the retry dialog inside
                // DownloadData, which is the only place that reports false. The entry stays in
                // updateResList, so resSucc stays false until a retried download succeeds.
                messageBox_manager.getDoubleButton("升级失败", "网络异常，下载素材失败，请手动重试", "重新加载", "取消", delegate
                {
                    messageBox_manager.Close();
                    // The retry downloads this resource again through the same update callback,
                    // so a later success removes it from updateResList.
                    FBDownloadRes res = updateResList.Find(f => f.downloadId == id);
                    DownloadData(id, res.IsMaleRes(), DataVerDownloadCompleted);
                }, delegate
                {
                    messageBox_manager.Close();
                }, true);
            }
        }

        /// <summary>
        /// Called once after the download loop and after each successful removal; it sets resSucc
        /// once the list is empty.
        /// </summary>
        private void CheckResCompleted()
        {
            if (updateResList.Count == 0)
            {
                resSucc = true;
                if (resSucc && fbxSucc)
                {
                    //需要升级的角色列表，升级完成后刷新页面
                    VerUpdate(updateRoleList);
                }
            }
        }

        /// <summary>
        /// Called after each group list answer and each finished fbx download; both counters must
        /// be zero.
        /// </summary>
        private void CheckFbxCompleted()
        {
            if (fbxCount == 0 && fbxGroupCount == 0)
            {
                fbxSucc = true;
                if (resSucc && fbxSucc)
                {
                    //需要升级的角色列表，升级完成后刷新页面
                    VerUpdate(updateRoleList);
                }
            }
        }

        /// <summary>
        /// 下载Fbx
        /// </summary>
        public void DownloadFbxCallBack(MaterialDownloadDetailInfo detailInfos)
        {
            // A null group answer still lowers fbxGroupCount below, so a failed list request
            // counts as finished with no fbx to wait for.
            if (detailInfos != null)
            {
                // Both the female and male group requests add to the same counter, so fbxSucc is
                // set only when both group lists have arrived and every fbx from them is done.
                fbxCount += detailInfos.materialList.Count();
                foreach (MaterialDetailInfo md in detailInfos.materialList)
                {
                    // Passing the method group here selects the (int, bool, bool) overload of
                    // DownloadFbxCallBack, which handles each finished fbx.
                    AppManager.MDManager.StartDownload(md.id, ObsaTo.MaterialItemType.RES
                        , MaterialKpnType.FENTARO_APP_LIVE_PC, DownloadFbxCallBack, null);
                }
            }
            fbxGroupCount--;
            CheckFbxCompleted();
        }

        /// <summary>
        /// Fbx下载回调
        /// </summary>
        public void DownloadFbxCallBack(int id, bool isSuccess, bool isDownload)
        {
            if (isSuccess)
            {
                // The folder is copied only when isDownload is true and the data folder exists,
                // and it goes to the root for isMale false, the female side.
                string dataPath = AppManager.MDManager.GetDataPath(id);
                //资源有更新
                if (isDownload && Directory.Exists(dataPath))
                {
                    //资源需要拷贝到对应资源目录
                    FileUtils.CopyFolder(dataPath, CustomHumanManager.GetInstance().GetRootPath(false));
                }
            }
            // Every finished fbx, successful or not, decrements the counter.
            fbxCount--;
            CheckFbxCompleted();
        }

        /// <summary>
        /// 下载MaleFbx
        /// </summary>
        public void DownloadMaleFbxCallBack(MaterialDownloadDetailInfo detailInfos)
        {
            // Same as the female group handler, but it starts downloads whose results go to the
            // male per-item overload.
            if (detailInfos != null)
            {
                fbxCount += detailInfos.materialList.Count();
                foreach (MaterialDetailInfo md in detailInfos.materialList)
                {
                    AppManager.MDManager.StartDownload(md.id, ObsaTo.MaterialItemType.RES
                        , MaterialKpnType.FENTARO_APP_LIVE_PC, DownloadMaleFbxCallBack, null);
                }
            }
            fbxGroupCount--;
            CheckFbxCompleted();
        }
        /// <summary>
        /// MaleFbx下载回调
        /// </summary>
        public void DownloadMaleFbxCallBack(int id, bool isSuccess, bool isDownload)
        {
            if (isSuccess)
            {
                // Same as the female per-item handler, but the copy goes to the male root
                // (GetRootPath(true)); the shared fbxCount is decremented either way.
                string dataPath = AppManager.MDManager.GetDataPath(id);
                //资源有更新
                if (isDownload && Directory.Exists(dataPath))
                {
                    //资源需要拷贝到对应资源目录
                    FileUtils.CopyFolder(dataPath, CustomHumanManager.GetInstance().GetRootPath(true));
                }
            }
            fbxCount--;
            CheckFbxCompleted();
        }

        /// <summary>
        /// Builds the union of component names across all roles, keeping first-seen order and
        /// dropping duplicates: roles [a, b] and [b, c] give [a, b, c].
        /// </summary>
        private List<string> GetList(List<CustomRole> roleList)
        {
            if (roleList.Count == 0)
            {
               return new List<string>();
            }
            List<string> itemIds = new List<string>();

            foreach (var role in roleList)
            {
                itemIds = itemIds.Union(role.componentList.Select(f => f.name)).ToList();
            }
            return itemIds;
        }


        /// <summary>
        /// 数据版本升级完成回调函数
        /// </summary>
        private void VerUpdate(List<CustomRole> roleList)
        {
            // An empty role list skips saving but still invokes the completion callback below.
            if (roleList.Count > 0)
            {
                foreach (var role in roleList)
                {
                    bool isUpdateSuccess = false;
                    for (int i = 0; i < role.componentList.Count; i++)
                    {
                        // Each component is replaced with the manager's current info for the same
                        // name; a component with no info there keeps its old entry.
                        var componentInfo = CustomHumanManager.GetInstance().GetComponentInfoByName(role.componentList[i].name);
                        //更新完成的Item覆盖掉原数据
                        if (!componentInfo.IsNull())
                        {
                            role.componentList[i] = componentInfo;
                            isUpdateSuccess = true;
                        }
                    }

                    //如果有更新成功，就更新进本地配置表
                    if (isUpdateSuccess)
                    {
                        // The role is pushed to the manager only if at least one component was
                        // replaced. The version is set to 4 in every case, so the version < 4
                        // filter in DataVerUpdate skips this role next time.
                        CustomHumanManager.GetInstance().UpdateRoleData(role);
                    }
                    //更新成功后重置版本号
                    role.version = 4;
                }
                // Role data is written to JSON once, after every role has been updated.
                CustomRoleData.Instance2Json();
            }
            //加载执行回调
            OnUpdateCompleted?.Invoke();
        }


        /// <summary>
        /// 检查拼连资源是否已经更新
        /// </summary>
        /// <returns></returns>
        public void CheckWelteriaResUpdate(CustomRole role, System.Action callback)
        {

            // These counters are static, so a second CheckWelteriaResUpdate call before the first
            // finishes resets the shared counts for both.
            updateResCount = 0;
            updateResSignal = 0;
            // Counts and downloads each component whose resource reports a latest version
            // different from the stored checksum. Because of the short-circuit, version is
            // compared only when GetLatestResVersion returns true.
            for (int i = 0; i < role.componentList.Count; i++)
            {
                ComponentInfo info = role.componentList[i];
                FBDownloadRes res = FBDownLoadData.data.FindRes(info.name);
                string version;
                if (res != null && res.GetLatestResVersion(out version) && version != info.checksum)
                {
                    updateResCount++;
                    // The download goes through the application's shared manager instance, and its
                    // callback counts completions whether or not they succeeded.
                    AppManager.CustomHumanDownloadManager.DownloadData(res.downloadId, res.IsMaleRes(), delegate (int id, bool isSuccess)
                    {
                        updateResSignal++;
                        // The role is rebuilt when the callback count reaches the number of
                        // downloads started. With two stale components, updateResCount is 2, so
                        // the first callback brings the signal to 1 and the second brings it to 2
                        // and triggers the rebuild.
                        if (updateResSignal >= updateResCount)
                        {
                            ReBuildCustomHumanRole(role, callback);
                        }
                    });
                    //这里要下载对应的Res资源了,重建同样放在下载成功回调
                }
            }
            // A role with FbxVer below 1 gets fbxVer "1" both on the passed object and on the
            // stored copy found by id. It is rebuilt and saved at once, whatever downloads were
            // started above.
            if (role.FbxVer < 1)
            {
                role.fbxVer = "1";
                CustomRole data = CustomRoleData.data.FindItem(role.id);
                if (data != null)
                {
                    data.fbxVer = "1";
                }
                ReBuildCustomHumanRole(role, callback);
                CustomRoleData.Instance2Json();

            }
            else
            {
                //如果不需要更新，直接执行回调
                if (updateResCount == 0)
                {
                    callback?.Invoke();
                }
            }
        }
        private void ReBuildCustomHumanRole(CustomRole role, System.Action callback)
        {
            CustomHumanManager.GetInstance().UpdateRoleData(role);
            callback?.Invoke();
        }

        /// <summary>
        /// 获取素材包列表信息
        /// </summary>
        public void GetGroupMaterialsInfo(MaterialGroupType groupType)
        {
            // The group list is requested with an empty handler, so its result is not used here.
            AppManager.MDManager.DownloadGroupMaterialsInfo(groupType, MaterialKpnType.FENTARO_APP_LIVE_PC
                , (detailInfos) => { });
        }

        /// <summary>
        /// 自由装扮下载所有模型数据
        /// </summary>
        /// <param name="groupType"></param>
        /// <param name="requestCallBack"></param>
        /// <param name="downloadCallBack"></param>
        public void DownGroupDatas(MaterialGroupType groupType, System.Action<bool> requestCallBack, System.Action<bool> downloadCallBack)
        {
            // Each call gets its own DownloadClass, so the stored download callback and the icon
            // counter belong to that request alone.
            new DownloadClass().DownInitDatas(groupType, requestCallBack, downloadCallBack);
        }


        //以下重构1.3.0历史代码
        #region 素材裁剪重构历史代码
        /// <summary>
        /// 检查是否存在或有更新
        /// </summary>
        /// <param name="res"></param>
        /// <returns></returns>
        public bool IsResNeedDownload(FBDownloadRes res)
        {
            // A resource needs downloading when it has no downloaded data yet, or when the
            // material manager reports an update for its RES item.
            return !res.IsDownloadData() || AppManager.MDManager.IsHaveUpdate(res.downloadId, ObsaTo.MaterialItemType.RES);
        }

        /// <summary>
        /// Background queues split by gender; the front entry of the active queue is the one being
        /// downloaded.
        /// </summary>
        private List<FBDownloadRes> maleDownLoadQueue;
        private List<FBDownloadRes> femaleDownLoadQueue;

        /// <summary>
        /// 主动加入下载队列
        /// </summary>
        public void DownLoadAssetQueue()
        {
            // Every entry in downicons goes into exactly one queue, chosen by IsMaleRes.
            var assets = FBDownLoadData.data.downicons;

            maleDownLoadQueue = new List<FBDownloadRes>();
            femaleDownLoadQueue = new List<FBDownloadRes>();

            foreach (var value in assets)
            {
                if (value.IsMaleRes())
                {
                    maleDownLoadQueue.Add(value);
                }
                else
                {
                    femaleDownLoadQueue.Add(value);
                }
            }

            QueueDownLoad();
        }
        /// <summary>
        /// Defaults to false, so the female queue is served first. A change takes effect at the
        /// next QueueDownLoad call, which happens after the current download completes.
        /// </summary>
        bool maleFirst = false;
        /// <summary>
        /// 调整下载优先级
        /// </summary>
        /// <param name="maleFirst"></param>
        public void AdjustDownloadQueue(bool maleFirst)
        {
            this.maleFirst = maleFirst;
        }

        /// <summary>
        /// 队列下载机制
        /// </summary>
        private void QueueDownLoad()
        {
            // When both queues are empty, nothing is started and the queue stops.
            if (maleFirst)
            {
                if (maleDownLoadQueue.Count > 0)
                {
                    QueueDownLoad(maleDownLoadQueue);
                    return;
                }
                if (femaleDownLoadQueue.Count > 0)
                {
                    QueueDownLoad(femaleDownLoadQueue);
                    return;
                }
            }
            else
            {
                if (femaleDownLoadQueue.Count > 0)
                {
                    QueueDownLoad(femaleDownLoadQueue);
                    return;
                }
                if (maleDownLoadQueue.Count > 0)
                {
                    QueueDownLoad(maleDownLoadQueue);
                    return;
                }
            }
        }
        /// <summary>
        /// Only one download runs at a time; the next one starts from DownloadCompleted. Entries
        /// that are already current are dropped and the choice is made again at once, recursing
        /// once per skipped entry.
        /// </summary>
        private void QueueDownLoad(List<FBDownloadRes> list)
        {
            FBDownloadRes res = list.First();
            if (IsResNeedDownload(res))
            {
                DownloadData(res.downloadId, res.IsMaleRes(), DownloadCompleted);
            }
            else
            {
                list.RemoveAt(0);
                QueueDownLoad();

            }
        }


        /// <summary>
        /// 队列队列下载回调方法
        /// </summary>
        /// <param name="id"></param>
        /// <param name="isSuccess"></param>
        private void DownloadCompleted(int id, bool isSuccess)
        {
            // A false result, which DownloadData reports only from its cancel button, leaves both
            // queues unchanged and starts nothing further.
            if (isSuccess)
            {
                // The finished id is looked up in the male queue first, then the female one, and
                // removed from whichever holds it.
                int index = maleDownLoadQueue.FindIndex(f => f.downloadId == id);
                if (index != -1)
                {
                    maleDownLoadQueue.RemoveAt(index);
                }
                else
                {
                    index = femaleDownLoadQueue.FindIndex(f => f.downloadId == id);
                    if (index != -1)
                    {
                        femaleDownLoadQueue.RemoveAt(index);
                    }
                }

                // A PureMVC notification named down_buildResData carries the finished id as its
                // body before the next download is chosen.
                Facade.Instance.SendNotification("down_buildResData", id);
                QueueDownLoad();
            }
        }

        /// <summary>
        /// 下载数据资源方法
        /// </summary>
        public void DownloadData(int id, bool isMale, System.Action<int, bool> finishCallBack)
        {
            // On failure the lambda stops at the retry dialog, so finishCallBack runs once, from
            // the cancel button or from the retried download.
            AppManager.MDManager.StartDownload(id, ObsaTo.MaterialItemType.RES, MaterialKpnType.FENTARO_APP_LIVE_PC, (downloadId, isSuccess, isDownload) =>
            {
                // On failure, the user chooses between retrying, which starts this same download
                // again with the same callback, and cancelling, which reports false.
                if (!isSuccess)
                {
                    messageBox_manager.getDoubleButton("下载失败", "网络异常，下载素材失败，请手动重试", "重新加载", "取消", delegate
                    {
                        messageBox_manager.Close();
                        DownloadData(id, isMale, finishCallBack);
                    }, delegate
                    {
                        //这个地方发生的情况，是单帧取消，有可能超出列表外外边的范围
                        //如果return，则会阻碍其他请求的回调发生。
                        finishCallBack(id, isSuccess);
                        messageBox_manager.Close();
                    }, true);
                    return;
                }

                // When the data folder is missing or the id is unknown in the download table, the
                // caller gets the result without any copy.
                string dataPath = AppManager.MDManager.GetDataPath(id);

                if (!Directory.Exists(dataPath))
                {
                    finishCallBack(id, isSuccess);
                    return;
                }

                var downloadRes = FBDownLoadData.data.FindRes(id);
                if (downloadRes == null)
                {
                    finishCallBack(id, isSuccess);
                    return;
                }
                // Fresh data is copied into the gender's resource root. The component JSON named
                // after the resource, under the png root, is then read and registered with the
                // manager if it parses.
                if (isDownload)
                {
                    //资源需要拷贝到对应资源目录
                    FileUtils.CopyFolder(dataPath, CustomHumanManager.GetInstance().GetRootPath(isMale));
                    //拷贝成功后对应的json信息更新
                    var compoentInfo = ComponentInfo.FromJsonPath(CustomHumanManager.GetInstance().GetPngRootPath(isMale) + downloadRes.name + ".json");
                    if (!compoentInfo.IsNull())
                    {
                        CustomHumanManager.GetInstance().InitData(compoentInfo);
                    }
                }

                // Reached when the download succeeded, whether or not anything was copied.
                finishCallBack(id, isSuccess);
            }, null);
        }

        #endregion

        /// <summary>
        /// Synchronises one material group with the local download table and then downloads that
        /// group's outdated thumbnails.
        /// </summary>
        private class DownloadClass
        {
            public void DownInitDatas(MaterialGroupType groupType, System.Action<bool> requestCallBack, System.Action<bool> downloadCallBack)
            {
                // Stored for the icon callbacks, which report the final result of the thumbnail
                // downloads.
                m_DownInitDatasCallback = downloadCallBack;

                AppManager.MDManager.DownloadGroupMaterialsInfo(groupType, MaterialKpnType.FENTARO_APP_LIVE_PC, (detailInfos) =>
                {
                    if (detailInfos != null)
                    {
                        // The enum name is used as the type string, and FBDownloadRes.type is
                        // compared against it to pick this group's entries.
                        string type = groupType.ToString();

                        var listId = detailInfos.materialList.Select(f => f.id);

                        // Entries of this type whose id is no longer in the server list lose their
                        // icon file and are removed from the table. With local ids {1, 2, 3} and
                        // server ids {1, 3}, entry 2 is removed.
                        List<FBDownloadRes> removeRes = FBDownLoadData.data.downicons.FindAll(f => f.type == type && !listId.Contains(f.downloadId));
                        for (int i = 0; i < removeRes.Count; i++)
                        {
                            string path = removeRes[i].GetIcon();
                            if (File.Exists(path))
                            {
                                File.Delete(path);
                            }
                            FBDownLoadData.data.downicons.Remove(removeRes[i]);
                        }


                        foreach (var item in detailInfos.materialList)
                        {
                            // Server ids not yet in the table are appended with this group's type.
                            var info = FBDownLoadData.data.FindRes(item.id);
                            if (info == null)
                            {
                                FBDownLoadData.data.downicons.Add(new FBDownloadRes(item.id, item.name, type));
                            }
                            else
                            {
                                FBDownloadRes res = new FBDownloadRes(item.id, item.name, type);
                            }
                        }

                        //返回可以用的链表数据进行下载，同时必须从底表获取数据
                        requestCallBack(true);
                        DownloadIcons(type);
                        return;
                    }
                    //返回错误
                    requestCallBack(false);
                });
            }

            System.Action<bool> m_DownInitDatasCallback;
            /// <summary>
            /// 主动下载所有的缩略图
            /// </summary>
            public void DownloadIcons(string groupType)
            {
                List<FBDownloadRes> canResults = GetIconCanUpdateRoles(groupType);

                if (canResults.Count <= 0)
                {
                    DownloadAllIconCallBack();
                    return;
                }
                // The counter starts at the number of thumbnails requested, and each success
                // lowers it by one. With no thumbnails to fetch, the direct call above takes it
                // from 0 to -1, which still reports true.
                downloadIconCount = canResults.Count;

                foreach (FBDownloadRes r in canResults)
                {
                    AppManager.MDManager.StartDownload(r.downloadId, ObsaTo.MaterialItemType.ICON
                    , ObsaTo.MaterialKpnType.FENTARO_APP_LIVE_PC, DownloadIconCallBack, null);
                }

            }
            /// <summary>
            /// 提取需要进行更新的列表
            /// </summary>
            /// <param name="groupType"></param>
            /// <returns></returns>
            public List<FBDownloadRes> GetIconCanUpdateRoles(string groupType)
            {
                List<FBDownloadRes> updateRole = new List<FBDownloadRes>();
                var colle = FBDownLoadData.data.downicons.Where(f =>
                {
                    return f.type == groupType;
                });
                foreach (var item in colle)
                {
                    // A thumbnail is queued only for entries of this group that have downloaded
                    // resources and for which the manager reports an ICON update.
                    if (item.IsDownloadRes() && AppManager.MDManager.IsHaveUpdate(item.downloadId, MaterialItemType.ICON))
                    {
                        updateRole.Add(item);
                    }
                }

                return updateRole;
            }
            int downloadIconCount;
            /// <summary>
            /// 对应缩略图的下载回调
            /// </summary>
            /// <param name="id"></param>
            /// <param name="isSuccess"></param>
            /// <param name="isDownload"></param>
            public void DownloadIconCallBack(int id, bool isSuccess, bool isDownload)
            {
                // A failed thumbnail reports false through the stored callback without lowering
                // the counter.
                if (isSuccess)
                {
                    DownloadAllIconCallBack();
                    return;
                }
                m_DownInitDatasCallback(false);
            }
            /// <summary>
            /// 执行下载icon资源
            /// </summary>
            public void DownloadAllIconCallBack()
            {
                // Decrements first, then tests, so the last success (counter 1 becoming 0) reports
                // true.
                if (--downloadIconCount <= 0)
                {
                    //所有资源下载完成后
                    m_DownInitDatasCallback(true);
                }
            }
        }
    }
}
