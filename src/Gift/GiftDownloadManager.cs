/*
 * Fetches the gift material group and downloads each listed material as a resource. For each
 * finished download it copies the files into a per-download Gift folder under the data path, loads
 * that folder's data.json, merges it into the shared GiftItemDataSet and saves the set. It then
 * sends a call asking for the set to be reloaded from JSON.
 */
namespace Gift {
    public class GiftDownloadManager {
        public void UpdateDownloadGift() {
            ObsaTo.MaterialGroupType groupType = ObsaTo.MaterialGroupType.GIFT;
            AppManager.MDManager.DownloadGroupMaterialsInfo(groupType, ObsaTo.MaterialKpnType.FENTARO_APP_LIVE_PC, (detailInfos) => {
                // Nothing happens when the detail list is null, or when no group materials exist
                // for the group id.
                if (detailInfos != null) {
                    int groupId = AppManager.MDManager.GetGroupId(groupType);
                    MaterialDownload.GroupMaterials materials = AppManager.MDManager.GetGroupMaterials(groupId);
                    if (materials == null) { return; }
                    foreach (MaterialDownload.MaterialBriefInfo item in materials.material) {
                        // No completion callback is passed, so results of these downloads are not
                        // reported anywhere.
                        DownloadRes(item.id, null);
                    }
                }
            });
        }

        public void DownloadRes(int id, System.Action<int, bool> finishCallBack) {

            AppManager.MDManager.StartDownload(id, ObsaTo.MaterialItemType.RES, ObsaTo.MaterialKpnType.FENTARO_APP
                , (int downloadId, bool isSuccess, bool isDownload) => {
                    string path = AppManager.MDManager.GetDataPath(id);
                    // 没有礼物
                    if (!System.IO.Directory.Exists(path)) {
                        finishCallBack?.Invoke(id, isSuccess);
                        return;
                    }

                    string destRelateDir = $"Gift/{downloadId}";
                    string destDir = FilePath.DataPath + "/" + destRelateDir;
                    // Files are copied only when isDownload is true; otherwise the folder left by
                    // an earlier copy is read as is.
                    if (isDownload) {
                        FileUtils.CopyFolder(path, destDir);
                    }
                    GiftItemData data = GiftItemData.Json2Instance($"{destDir}/data.json");
                    data.SetAssetId(downloadId);
                    GiftItemDataSet.AddGiftItemData(data);
                    GiftItemDataSet.Instance2Json();

                    // Sent after the save, so the receiver's call to
                    // Gift.GiftItemDataSet.Json2Instance reads the merged file.
                    CdMsg.FunCall call = new CdMsg.FunCall {
                        Namespace = "Gift",
                        className = "GiftItemDataSet",
                        MethodName = "Json2Instance"
                    };
                    CdMsg.ProcessSender.Instance.DoProcessCall(call);

                    finishCallBack?.Invoke(id, isSuccess);
                }, null);
        }
    }
}
