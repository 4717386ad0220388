/*
 * Queues material download requests, runs at most two at a time, and caches the brief and detail
 * info those downloads use. Init fetches brief info once per kpn type. StartDownload enqueues an
 * id only when it has no local record or its remote checksum differs from the local one. Each
 * frame, Update moves queued requests into free slots and starts an MDDownload, which calls
 * RemoveDownloadingList when it ends. Group lookups call Init, resolve the group id, then fetch
 * detail info for every material in the group and cache it by group type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AppMain;
using ObsaTo.HotUpdate;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace ObsaTo
{
    /// <summary>
    /// 数据下载的参数类
    /// </summary>
    public class DownloadParams
    {
        /// <summary>
        /// These fields mirror StartDownload's arguments and are read back by Update when the
        /// request is dequeued.
        /// </summary>
        private int id;
        public MaterialItemType itemType;

        private MaterialKpnType _kpnType;
        
        private System.Action<int, bool , bool> finishCallBack;
        private System.Action<long, long, long, float> updateCallBack;

        public int Id
        {
            get => id;
            set => id = value;
        }

        public MaterialItemType ItemType
        {
            get => itemType;
            set => itemType = value;
        }
        
        public System.Action<int, bool, bool> FinishCallBack
        {
            get => finishCallBack;
            set => finishCallBack = value;
        }

        public System.Action<long, long, long, float> UpdateCallBack
        {
            get => updateCallBack;
            set => updateCallBack = value;
        }

        public MaterialKpnType KpnType
        {
            get => _kpnType;
            set => _kpnType = value;
        }
    }
    
    public class MDManager : MonoBehaviour
    {

        /// <summary>
        /// Pending requests in FIFO order. Duplicate ids may be queued here; they are filtered only
        /// when dequeued.
        /// </summary>
        public Queue<DownloadParams> mdDownloadsList = new Queue<DownloadParams>();
        /// <summary>
        /// Ids that are currently downloading, stored as both key and value. Its Count caps
        /// concurrency at two.
        /// </summary>
        public Dictionary<int, int> mdDownloadingList = new Dictionary<int, int>();

        // 一个组 对应多个材质包
        public Dictionary<MaterialGroupType, MaterialDownload.MaterialDownloadDetailInfo> mdGroupTypeList =
            new Dictionary<MaterialGroupType, MaterialDownload.MaterialDownloadDetailInfo>();

        // 包的ID 对应的所有服装集合, 用于存储离线的资源信息
        public Dictionary<int, MaterialDownload.MaterialDetailInfo> materialDetailList;

        /// <summary>
        /// Accumulates brief info across kpn types; each successful Init response is added into it.
        /// </summary>
        public MaterialDownload.MaterialDownloadBriefInfo materialBriefInfo;
        
        /// <summary>
        /// Marks kpn types whose brief info has loaded. Rest removes a mark so the next Init
        /// fetches again.
        /// </summary>
        public Dictionary<MaterialKpnType, bool> initMaterialInfoList = new Dictionary<MaterialKpnType, bool>();
 
        
        public void Rest(MaterialKpnType kpnType)
        {
            if (initMaterialInfoList.ContainsKey(kpnType))
            {
                initMaterialInfoList.Remove(kpnType);
            }
        }
        
        public void Init(MaterialKpnType kpnType , System.Action<bool> callback = null)
        {
            // Already loaded, so success is reported without a request.
            if (initMaterialInfoList.ContainsKey(kpnType))
            {
                callback?.Invoke(true);
                return;
            }
            
            if (materialBriefInfo == null)
            {
                // Created empty before the request, so the response is normally merged with Add
                // rather than assigned.
                materialBriefInfo = new MaterialDownload.MaterialDownloadBriefInfo();
            }
            // 本地文件为空
            if (MaterialDBInfoData.data == null ||
                MaterialDBInfoData.data.materials == null ||
                MaterialDBInfoData.data.materials.Count == 0) // 简略信息表
            {
                // The local table is loaded from JSON only when it is empty. IsHaveUpdate reads
                // this table.
                LoadLocalJsonData();
            }

            MaterialDownload.MaterialDownloadNetHelper.Instance().GetTotalInfo(null, kpnType, (object obj) =>
            {
           
                if (obj != null)
                {
                    // Checked again because two Init calls for the same type can both be waiting
                    // on a response.
                    if (!initMaterialInfoList.ContainsKey(kpnType))
                    {
                        initMaterialInfoList.Add(kpnType, true);
                    }

                    MaterialDownload.MaterialDownloadBriefInfo briefInfo = obj as MaterialDownload.MaterialDownloadBriefInfo;
                    if (materialBriefInfo == null)
                    {
                        materialBriefInfo = briefInfo;
                    }
                    else
                    {
                        materialBriefInfo.Add(briefInfo);
                    }
                     
                    if (materialDetailList == null)
                    {
                        materialDetailList = new Dictionary<int, MaterialDownload.MaterialDetailInfo>();
                    }
                    
                    // Evicts cached group detail for any group whose id appears in the new brief
                    // info, so the next group request fetches its detail again. The break after
                    // one removal means mdGroupTypeList is never iterated after it changes.
                    foreach (var src in materialBriefInfo.GetGroupMaterialsDic())
                    {
                        foreach (var dst in mdGroupTypeList)
                        {
                            int id = GetGroupId(dst.Key);
                            if (src.Key == id)
                            {
                                mdGroupTypeList.Remove(dst.Key);
                                break;
                            }
                        }
                    }
                    
                    callback?.Invoke(true);
                    return;
                }

                // A null response leaves the type unmarked, so a later Init tries again.
                callback?.Invoke(false);
                return;
            });

        }

        public bool IsTestMode()
        {
            // A Staging.txt file under DataPath switches group ids to the staging table.
            return File.Exists(FilePath.DataPath + "/Staging.txt");
        }

        public int GetGroupId(MaterialGroupType groupType)
        {
            if (IsTestMode())
            {
                // The enum value indexes the config array. Example: a group type with value 2
                // reads element 2.
                return MaterialDownload.MaterialDownloadConfig.materialGroupTypeId_staging[(int) groupType];
            }

            return MaterialDownload.MaterialDownloadConfig.materialGroupTypeId_online[(int) groupType];
        }

        public MaterialDownload.GroupMaterials GetGroupMaterials(int groupId)
        {
            // Needs materialBriefInfo to be set, which Init does.
            return materialBriefInfo.GetGroupMaterial(groupId);
        }

        // 外部掉用
        public MaterialDownload.MaterialDownloadDetailInfo GetMaterialDownloadDetailInfo(MaterialGroupType groupType)
        {
            if (mdGroupTypeList.ContainsKey(groupType))
            {
                return mdGroupTypeList[groupType];
            }
            
            return null;
        }
        
        // 获取分组下的部件信息
        public void DownloadGroupMaterialsInfo(MaterialGroupType groupType, MaterialKpnType kpnType, System.Action<MaterialDownload.MaterialDownloadDetailInfo> callback)
        {
            // Init runs first so that brief info exists before the group id is resolved.
            Init(kpnType, isSuccess =>
            {
                if (isSuccess)
                {
                    InnerDownloadGroupMaterialsInfo(groupType, kpnType, callback);
                }
                else
                {
                    Debug.LogError("DownloadGroupMaterialsInfo callback null");
                    callback?.Invoke(null);
                }
            });
        }

        public void InnerDownloadGroupMaterialsInfo(MaterialGroupType groupType, MaterialKpnType kpnType, System.Action<MaterialDownload.MaterialDownloadDetailInfo> callback)
        {
            // 本地有数据
            if (mdGroupTypeList.ContainsKey(groupType))
            {
                callback?.Invoke(mdGroupTypeList[groupType]);
                return;
            }

            int id = GetGroupId(groupType) ;
            
            // 获取包中所有的 material
            MaterialDownload.GroupMaterials groupMaterials = GetGroupMaterials(id);

            if (groupMaterials == null || groupMaterials.material == null)
            {
                Debug.LogError(String.Format("InnerDownloadGroupMaterialsInfo callback null groupId : {0}", id));
                callback?.Invoke(null);
                return;
            }
            
            List<int> groupMaterialsList = new List<int>();
            foreach (var material in groupMaterials.material)
            {
                groupMaterialsList.Add(material.id);
            }
            
            // A single request covers every material id in the group. The result goes into both
            // the per-id cache and the group cache.
            MaterialDownload.MaterialDownloadNetHelper.Instance().GetDetailInfoResponse((object obj) =>
            {
                if (obj != null)
                {
                    MaterialDownload.MaterialDownloadDetailInfo detailInfo = obj as MaterialDownload.MaterialDownloadDetailInfo;
                    
                    AppManager.MDManager.AddMaterialDetailInfo(detailInfo); // 添加到所有资源
                    if (!mdGroupTypeList.ContainsKey(groupType))
                    {
                        mdGroupTypeList.Add(groupType, detailInfo);
                    }
                    
                    callback?.Invoke(detailInfo);
                    return;
                }
                Debug.LogError("DownloadGroupMaterialsInfo callback null");
                callback?.Invoke(null);
            }, kpnType, groupMaterialsList.ToArray());
        }

        // 加载本地json数据, PC 端或者离线端启动加载
        public void LoadLocalJsonData()
        {
            MaterialDBInfoData.Json2Instance();
        }


        public void StartDownload(int id, MaterialItemType type, MaterialKpnType kpnType,
            System.Action<int, bool, bool> finishCallBack = null,
            System.Action<long, long, long, float> updateCallBack = null)
        {
            // With nothing new to fetch, the callback reports true with a false second flag and
            // nothing is queued.
            if (!IsHaveUpdate(id, type)) // 没有下载
            {
                if (finishCallBack != null)
                {
                    finishCallBack.Invoke(id, true, false);
                }
                return;
            }
            
            DownloadParams downloadParams = new DownloadParams()
            {
                Id = id, ItemType = type , FinishCallBack = finishCallBack, UpdateCallBack = updateCallBack, KpnType = kpnType
            };
            // The request is only queued here; Update starts it on a later frame.
            mdDownloadsList.Enqueue(downloadParams);
        }

        private void Update()
        {
            // Example: with one download running, count is 1, so at most one request starts this
            // frame.
            int count = 2 - mdDownloadingList.Count;
            if (count <= 0)
            {
                return;
            }

            for (var i = 0; i < count; i++)
            {
                if (mdDownloadsList.Count > 0)
                {
                    DownloadParams downloadParams = mdDownloadsList.Dequeue();
                    // If the id is already downloading, the dequeued request is dropped and its
                    // callbacks are not invoked.
                    if (!mdDownloadingList.Keys.Contains(downloadParams.Id))
                    {
                        mdDownloadingList.Add(downloadParams.Id, downloadParams.Id);
                        MDDownload download = new MDDownload();
                        download.StartDownload(downloadParams.Id, downloadParams.itemType, downloadParams.KpnType , downloadParams.FinishCallBack,
                            downloadParams.UpdateCallBack);
                    }
                }
            }
        }

        public void RemoveDownloadingList(int id)
        {
            if (mdDownloadingList.Keys.Contains(id))
            {
                mdDownloadingList.Remove(id);
            }
        }

        // 获取远程数据判断是否需要更新
        public bool IsHaveUpdate(int id, MaterialItemType itemType)
        {
            // Returns false when there is no brief info or the id is unknown. StartDownload treats
            // that as success with no download.
            if (materialBriefInfo == null)
            {
                return false;
            }
            
           
            MaterialDownload.MaterialBriefInfo briefInfo = materialBriefInfo.GetMaterial(id);
            if (briefInfo == null)
            {
                return false;
            }
            
            MaterialDBInfo materialDbInfo = MaterialDBInfoData.data.GetMaterialInfo(id, itemType);
            // 本地没有的更新
            if (materialDbInfo == null)
            {
                // No local record means the item must be downloaded.
                return true;
            }
            
            // Example: a brief checksum that differs from the saved checksum returns true.
            return !briefInfo.checksum.Equals(materialDbInfo.checksum); // 有更新数据
        }
        
        // 添加详细信息
        public void AddMaterialDetailInfo(MaterialDownload.MaterialDownloadDetailInfo infos)
        {
            // Requires materialDetailList, which is created in Init's success callback.
            foreach (var detail in infos.materialList)
            {
                if (!materialDetailList.ContainsKey(detail.id))
                {
                    materialDetailList.Add(detail.id, detail);
                }
                else
                {
                    // An existing id is replaced, so the newest detail wins.
                    materialDetailList[detail.id] = detail;
                    
                }
            }
        }


        public MaterialDownload.MaterialDetailInfo GetMaterialDetailInfo(int id)
        {
            if (materialDetailList.ContainsKey(id))
            {
                return materialDetailList[id];
            }

            return null;
        }

        // 获取下载后的文件地址
        public string GetDataPath(int id)
        {
            // The same directory that UnZipFilesState extracts resources into.
            return FilePath.DownloadPath + DownloadConst.UPDATE_DIR + id;
        }

        public string GetDataIconPath(int id) // 获取icon
        {
            // Returns the shared icon directory. UnZipFilesState names the files inside it
            // Icon_<id>.png.
            return FilePath.DownloadPath + DownloadConst.UPDATE_ICON_DIR;
        }
    }
}
