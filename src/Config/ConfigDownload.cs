/*
 * Fetches the config material group and copies each downloaded package into the folder that holds
 * the global config JSON, reporting back through one callback. UpdateDownloadConfig asks the
 * material manager for group info and starts DownloadRes for each material in the group. The
 * callback therefore fires once per material. It fires a single time with (0, false) when the
 * group info is null, the group or its materials are null, or the material list is empty.
 */
using System;
using System.IO;
using Download;
using ObsaTo;
using MaterialDownload;
using UnityEngine;
using UnityEngine.Networking;

namespace Config {
public class ConfigDownload {
	public static void UpdateDownloadConfig (Action<int, bool> finishCallBack) {
		MaterialGroupType groupType = MaterialGroupType.CONFIG;
		// kpn类型
		MaterialKpnType kpnType = MaterialKpnType.FENTARO_APP_LIVE_PC;
		// 获取素材包信息
		AppManager.MDManager.DownloadGroupMaterialsInfo(groupType, kpnType, (MaterialDownloadDetailInfo detailInfos) => {
			// 资源加载完毕
			if (detailInfos != null) {
				int groupId = AppManager.MDManager.GetGroupId(groupType);
				GroupMaterials groupMaterials = AppManager.MDManager.GetGroupMaterials(groupId);
				if (groupMaterials == null || groupMaterials.material == null) {
					finishCallBack?.Invoke(0, false);
					return;
				}
				foreach (MaterialBriefInfo materialInfo in groupMaterials.material) {
					DownloadRes(materialInfo.id, (id, isSuccess) => { finishCallBack?.Invoke(id, isSuccess); });
				}

				// The foreach above runs nothing on an empty array, so failure is reported here to
				// make sure the caller is called at least once.
				if (groupMaterials.material.Length == 0) {
					finishCallBack?.Invoke(0, false);
				}
			}
			else {
				finishCallBack?.Invoke(0, false);
			}
		});
	}

	public static void DownloadRes (int id, Action<int, bool> finishCallBack) {
		// 开始下载素材包
		AppManager.MDManager.StartDownload(id, MaterialItemType.RES, MaterialKpnType.FENTARO_APP, (downloadId, isSuccess, isDownload) => {
			string downloadPath = AppManager.MDManager.GetDataPath(id);
			// With no local data folder there is nothing to copy, so the download result is passed
			// straight through.
			if (!Directory.Exists(downloadPath)) {
				finishCallBack?.Invoke(id, isSuccess);
				return;
			}

			if (isDownload) {
				// This is the directory of GlobalConfigData.GetFilePath(), that is
				// FilePath.DataPath + "/Config", so the copied files land beside
				// GlobalConfig.json.
				string savePath = Path.GetDirectoryName(GlobalConfigData.GetFilePath());
				FileUtils.CopyFolder(downloadPath, savePath);
			}

			finishCallBack?.Invoke(id, isSuccess);
		}, null);
	}
}
}
