/*
 * Downloads one material item through a state machine created for each download. StartDownload
 * records the id, type and callbacks, then starts an FSM owned by this object whose states run in
 * order: prepare, fetch detail info, download, MD5 check (non-icon items only), unzip or copy,
 * record in the local table, and finish. The states read and write the owner's private fields, so
 * the entry index, detail info and type are shared across all of them. Once the FSM runs, its end
 * states go through UpdateFinish, and a failed first attempt retries once with the second file
 * entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters;
using JYCommon;
using ObsaTo.HotUpdate;
using UnityEngine;
using Object = System.Object;


namespace ObsaTo
{
    /// <summary>
    /// 每一个下载对象
    /// </summary>
    public class MDDownload
    {
        /// <summary>
        /// Each instance gets a distinct name from a fresh GUID. The field is null before
        /// StartDownload creates the FSM, when the device is offline, and after UpdateFinish
        /// destroys it.
        /// </summary>
        private IFsm<MDDownload> m_InternalFsm;

        /// <summary>
        /// Called with the download id and two flags. This class passes false, false when offline,
        /// and the same value for both flags when UpdateFinish runs.
        /// </summary>
        private System.Action<int, bool, bool> m_FinishCallBack;
        private System.Action<long, long, long, float> m_UpdateCallBack;

        private int m_DownId;
        private MaterialItemType m_Type;

        /// <summary>
        /// Picks which cover or resource entry is fetched and which numbered subdirectory it is
        /// saved to. It starts at 0, and UpdateFailedState raises it to 1 for the single retry.
        /// </summary>
        private int m_Index; // 0 单张覆盖 1 模型 动作

        /// <summary>
        /// Filled by RequestDetailInfoState from the manager's cache or from a network request.
        /// Later states index its cover and resource lists and read its md5.
        /// </summary>
        private MaterialDownload.MaterialDetailInfo materialDetailInfo;
        
        private  MaterialKpnType kpnType;

        /// <summary>
        /// 开始下载
        /// </summary>
        public void StartDownload(int id, MaterialItemType type, MaterialKpnType iKpnType,
            System.Action<int, bool, bool> finishCallBack = null,
            System.Action<long, long, long, float> updateCallBack = null)
        {
            m_DownId = id;
            m_Type = type;
            kpnType = iKpnType;

            m_FinishCallBack = finishCallBack;
            m_UpdateCallBack = updateCallBack;

            // Reset here so every StartDownload begins with the first entry.
            m_Index = 0;
            
            // 判断网络是否联网
            if (!GameUtils.NetReachable())
            {
                // When offline, the id is released from the manager's downloading list at once, so
                // its concurrency slot frees and no FSM is created.
                AppManager.MDManager.RemoveDownloadingList(m_DownId);
                if (finishCallBack != null)
                {
                    finishCallBack.Invoke(id, false, false);
                }

                return;
            }

            m_InternalFsm = AppManager.Fsm
                .CreateFsm<MDDownload>("MDDownload" + Guid.NewGuid().ToString(), this, new PrepareState(),
                    new RequestDetailInfoState(),
                    new DownloadFilesState(),
                    new FileMd5CheckState(), new UnZipFilesState(), new HandlerFilesState(), new UpdateSuccessState(),
                    new UpdateFailedState());
            
            // Every state the machine can ChangeState to must be passed to CreateFsm above. From
            // here on, control belongs to the states.
            m_InternalFsm.Start<PrepareState>();
        }


        /// <summary>
        /// Common exit. It destroys the FSM first, then frees the manager's slot, then invokes the
        /// finish callback with isSuccess in both flag positions.
        /// </summary>
        private void UpdateFinish(bool isSuccess)
        {
            if (m_InternalFsm != null)
            {
                AppManager.Fsm.DestroyFsm<MDDownload>(m_InternalFsm);
                m_InternalFsm = null;
            }
            
            AppManager.MDManager.RemoveDownloadingList(m_DownId);

            if (m_FinishCallBack != null)
            {
                m_FinishCallBack.Invoke(m_DownId, isSuccess, isSuccess);
            }
        }
        
        /// <summary>
        /// 下载地址
        /// </summary>
        /// <returns></returns>
        private string GetDownloadUrl()
        {
            // Icons read the cover list and every other type reads the resource list. m_Index
            // picks the entry, so the chosen list needs at least m_Index + 1 items.
            if (m_Type == MaterialItemType.ICON)
            {
                return materialDetailInfo.cover[m_Index].url; // 1
            }

            return materialDetailInfo.resource[m_Index].url; //2
        }

        /// <summary>
        /// 下载到本地路径
        /// </summary>
        /// <returns></returns>
        private string GetDownloadPath()
        {
            // Example: with m_Index 1 the file goes to DownloadPath + DOWNLOAD_DIR + "1/", so the
            // retry writes to a different directory than the first attempt.
            return FilePath.DownloadPath + DownloadConst.DOWNLOAD_DIR + m_Index + "/";
        }
        
        /// <summary>
        /// The MD5 and unzip states join GetDownloadPath and this name to locate the downloaded
        /// file.
        /// </summary>
        private string GetDownloadFileName()
        {
            if (m_Type == MaterialItemType.ICON)
            {
                return materialDetailInfo.cover[m_Index].FileName();
            }

            return materialDetailInfo.resource[m_Index].FileName();
        }

        /// <summary>
        /// Null when no FSM is running: before start, after an offline return, or after finish.
        /// </summary>
        public UpdateState CurrentState =>m_InternalFsm == null ? null : (UpdateState)m_InternalFsm.CurrentState;
        
        
        /// <summary>
        /// 准备工作
        /// </summary>
        public class PrepareState : UpdateState
        {
            /// <summary>
            /// Creates only the download root, not the per-index subdirectory, then moves on at
            /// once.
            /// </summary>
            public override void OnEnter(IFsm<MDDownload> fsm)
            {
                // 1 判断目录是否存在
                string downloadPath = FilePath.DownloadPath;
                if (!Directory.Exists(downloadPath))
                {
                    Directory.CreateDirectory(downloadPath);
                }
                ChangeState<RequestDetailInfoState>(fsm);
            }
        }

        public class RequestDetailInfoState : UpdateState
        {
            /// <summary>
            /// Stored because the network response arrives later, in a callback that still needs
            /// the FSM.
            /// </summary>
            private IFsm<MDDownload> m_Fsm;

            public override void OnEnter(IFsm<MDDownload> fsm)
            {
                m_Fsm = fsm;
                
                // Cached detail info skips the network request entirely.
                m_Fsm.Owner.materialDetailInfo = AppManager.MDManager.GetMaterialDetailInfo(m_Fsm.Owner.m_DownId);
                if (m_Fsm.Owner.materialDetailInfo  == null)
                {
                    MaterialDownload.MaterialDownloadNetHelper.Instance().GetDetailInfoResponse(GetDetailInfoResponse, fsm.Owner.kpnType, m_Fsm.Owner.m_DownId); // 获取信息
                }
                else
                {
                    ChangeState<DownloadFilesState>(m_Fsm);
                }
            }

            /// <summary>
            /// After adding the response, this re-reads the cache instead of using the response
            /// directly. A response that lacks this id therefore still ends in UpdateFailedState.
            /// </summary>
            private void GetDetailInfoResponse(object obj)
            {
                MaterialDownload.MaterialDownloadDetailInfo downloadDetailInfo =
                    obj as MaterialDownload.MaterialDownloadDetailInfo;
                if (downloadDetailInfo != null)
                {
                    AppManager.MDManager.AddMaterialDetailInfo(downloadDetailInfo);
                }
                
                m_Fsm.Owner.materialDetailInfo = AppManager.MDManager.GetMaterialDetailInfo(m_Fsm.Owner.m_DownId);
                if (m_Fsm.Owner.materialDetailInfo == null)
                {
                    ChangeState<UpdateFailedState>(m_Fsm);
                }
                else
                {
                    ChangeState<DownloadFilesState>(m_Fsm);
                }
            }
        }
        
        
        // 下载文件列表
        public class DownloadFilesState : UpdateState
        {
            private FileDownload fileDownload;
            private string verifiedUrl;
            private string downloadPath;
            
            private IFsm<MDDownload> m_Fsm;
            
            public override void OnEnter(IFsm<MDDownload> fsm)
            {
                m_Fsm = fsm;
                Init();
                // The transfer is polled once per frame in a coroutine run by the app manager.
                AppManager.appAppManager.StartCoroutine(StartDownloadResZip());
            }

            void Init()
            {
                verifiedUrl = m_Fsm.Owner.GetDownloadUrl();
                downloadPath = m_Fsm.Owner.GetDownloadPath();
            }

            IEnumerator StartDownloadResZip()
            {
                fileDownload = new FileDownload(verifiedUrl, downloadPath);
                fileDownload.Start();
                
                // 有超时了
                while (!fileDownload.isFinish)
                {
                    // The timeout is checked once per frame. On timeout the loop marks the
                    // download finished with a TimeOut status, so the branch below aborts it.
                    if (fileDownload.TimeOut())
                    {
                        fileDownload.isFinish = true;
                        fileDownload.errorStatus = AsyncHttpDownload.EErrorStatus.TimeOut;
                        break;
                    }
                    yield return null; 
                }
                
                // 超时
                if (fileDownload.errorStatus == AsyncHttpDownload.EErrorStatus.TimeOut)
                {
                    // Only the timeout branch aborts the transfer. Any other error goes straight
                    // to the failed state.
                    fileDownload.Abort();
                    fileDownload = null;
                    ChangeState<UpdateFailedState>(m_Fsm);
                }
                // 网络问题或者下载失败
                else if (fileDownload.errorStatus != AsyncHttpDownload.EErrorStatus.None)
                {
                   ChangeState<UpdateFailedState>(m_Fsm); 
                }
                else // 下载成功
                {
                    // Icons skip the MD5 check and go directly to copying.
                    if (m_Fsm.Owner.m_Type == MaterialItemType.ICON)
                    {
                        ChangeState<UnZipFilesState>(m_Fsm);
                    }
                    else
                    {
                        ChangeState<FileMd5CheckState>(m_Fsm);
                    }
                }
                
            }
        }
        
        // 下载文件完后
        public class FileMd5CheckState : UpdateState
        {
            private String resDownloadFile;
            public override void OnEnter(IFsm<MDDownload> fsm)
            {
                resDownloadFile = fsm.Owner.GetDownloadPath() + fsm.Owner.GetDownloadFileName();
                if (File.Exists(resDownloadFile)) // 如果存在这个文件 md5校验
                {
                    if (IsMd5Match(fsm))
                    {
                        ChangeState<UnZipFilesState>(fsm);
                    }
                    else
                    {
                        // On a mismatch the file is deleted and the failed state decides whether
                        // to retry.
                        File.Delete(resDownloadFile);
                        ChangeState<UpdateFailedState>(fsm);
                    }
                }
                else
                {
                    ChangeState<UpdateFailedState>(fsm);
                }
            }

            private bool IsMd5Match(IFsm<MDDownload> fsm)
            {
                // The expected hash is the item-level md5 from detail info, whichever entry
                // m_Index selected. Both strings are lowered before comparing, so the match
                // ignores case.
                string dstMd5 = GameUtils.GetMD5Hash(resDownloadFile);
                string srcMd5 = fsm.Owner.materialDetailInfo.md5;

                return dstMd5.ToLower().Equals(srcMd5.ToLower());
            }
        }
        

        // 解压文件
        public class UnZipFilesState : UpdateState
        {
            private String resDownloadFile;
            private String targetDir;

            public override void OnEnter(IFsm<MDDownload> fsm)
            {
                resDownloadFile = fsm.Owner.GetDownloadPath() + fsm.Owner.GetDownloadFileName();
                // Resource items unzip into UPDATE_DIR + id, which is deleted first so files from
                // an older version do not remain. All icons share UPDATE_ICON_DIR.
                if (fsm.Owner.m_Type == MaterialItemType.RES)
                {
                    targetDir = FilePath.DownloadPath + DownloadConst.UPDATE_DIR + fsm.Owner.m_DownId;
                    if (Directory.Exists(targetDir))
                    {
                        Directory.Delete(targetDir,true);
                    }
                }
                else
                {
                    targetDir = FilePath.DownloadPath + DownloadConst.UPDATE_ICON_DIR; 
                }
                
                if (!Directory.Exists(targetDir))
                {
                    Directory.CreateDirectory(targetDir);
                }

                // Resources unzip inside a coroutine, while icons are copied synchronously.
                if (fsm.Owner.m_Type == MaterialItemType.RES)
                {
                    AppManager.appAppManager.StartCoroutine(StartUnCompressResZip(fsm));
                }
                else
                {
                    CopyIcon(fsm);
                }
                
            }

            void CopyIcon(IFsm<MDDownload> fsm)
            {
                if (File.Exists(resDownloadFile))
                {
                    // Example: id 42 gives targetDir + "Icon_42.png". An existing copy is deleted
                    // first because File.Copy without overwrite throws when the target exists.
                    string filePath = targetDir + "Icon_" + fsm.Owner.m_DownId + ".png";
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                    File.Copy(resDownloadFile, filePath);
                }
                // Moves on even when the source file is missing, so this state never sends the
                // download to failure.
                ChangeState<HandlerFilesState>(fsm);
            }
            IEnumerator StartUnCompressResZip(IFsm<MDDownload> fsm)
            {
                if (File.Exists(resDownloadFile))
                {
                    // The unzip runs before the first yield, so it completes in the frame the
                    // coroutine starts.
                    ZipUtils.UnZip(resDownloadFile, targetDir);
                }
                ChangeState<HandlerFilesState>(fsm);
                yield return null;
            }
        }
        
        /// <summary>
        /// 这里把下载的文件信息给保存到本地的数据表中, 方便以后取资源的时候，先判断自己本地是否存在资源
        /// </summary>
        public class HandlerFilesState : UpdateState
        {
            private IFsm<MDDownload> m_Fsm;

            public override void OnEnter(IFsm<MDDownload> fsm)
            {
                m_Fsm = fsm;
                SaveDownloadData(fsm.Owner.m_DownId, fsm.Owner.m_Type);
                ChangeState<UpdateSuccessState>(m_Fsm);
            }
            
            /// <summary>
            /// Saves nothing when the id has no detail entry in the manager. Otherwise it stores
            /// the id, type and detail checksum and writes the table back to JSON, and IsHaveUpdate
            /// later compares that checksum with the brief checksum.
            /// </summary>
            void SaveDownloadData(int id , MaterialItemType type)
            {
                if (!AppManager.MDManager.materialDetailList.ContainsKey(id))
                {
                    return;
                }
                AppMain.MaterialDBInfo mbInfo = new AppMain.MaterialDBInfo()
                {
                    id = id,
                    itemType = type,
                    checksum = AppManager.MDManager.materialDetailList[id].checksum
                };
                AppMain.MaterialDBInfoData.data.AddItem(mbInfo);
                AppMain.MaterialDBInfoData.Instance2Json();
            }
        }
        
        public class UpdateSuccessState : UpdateState
        {
            public override void OnEnter(IFsm<MDDownload> fsm)
            {
                // Success leads straight to UpdateFinish, which tears down this FSM.
                fsm.Owner.UpdateFinish(true);
            }
        }
        
        public class UpdateFailedState : UpdateState
        {
            public override void OnEnter(IFsm<MDDownload> fsm)
            {
                // A first failure retries once with the second file entry when detail info exists;
                // otherwise the download ends.
                if (fsm.Owner.m_Index == 0 && fsm.Owner.materialDetailInfo != null)
                {
                    fsm.Owner.m_Index = 1;
                    ChangeState<DownloadFilesState>(fsm);
                }
                else
                {
                    fsm.Owner.UpdateFinish(false);
                }
            }
        }
        
    }
}
