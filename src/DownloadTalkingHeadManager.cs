/*
 * Manages the talking-head feature's downloads and local state. The library archive is fetched
 * through AppManager.OtherDownload and then either unzipped at once or queued in
 * HandlerInitFilesData for a restart. The configured MD5 is recorded in a JSON sidecar file, and
 * that record drives IsLibsOk and IsNeedUpdateLibs. Role downloads fetch a list through
 * HttpHelper, start one download per item and report success or failure through PureMVC
 * notifications, and the list is saved to TalkingHeadRequestRoleSet.json. Static fields hold the
 * current and previous role lists and the library record, shared by all instances.
 */
using AppMain;
using Config;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

[Serializable]
public class TalkingHeadRequestRoleItem
{
    /// <summary>
    /// Server id; GetTalkingHeadId prefixes it to form the role id that FindRole and CreateJsonData
    /// use.
    /// </summary>
    public int id;
    /// <summary>
    /// Position in the received list, set when the downloads start and reported when an item fails.
    /// </summary>
    public int index;
    public string url;
    public bool isSaveed;
    /// <summary>
    /// Shared by all items of one list response, and passed to the analytics logging.
    /// </summary>
    public string sessionId;

    public string GetDownloadPath()
    {
        // Local path that the item's url is downloaded to, used as the icon source when a role is
        // created.
        return AppManager.OtherDownload.GetDownloadPath() + AppManager.OtherDownload.GetDownloadName(url);
    }

    public string GetTalkingHeadId()
    {
        return "TalkingHead_" + id;
    }

    public string GetName()
    {
        // Text after the last slash of url, e.g. ".../roles/a.png" gives "a.png"; with no slash
        // LastIndexOf is -1, so the whole url is returned.
        return url.Substring(url.LastIndexOf("/") + 1);
    }
}

[Serializable]
public class TalkingHeadRequestRole
{
    public int code;
    public string msg;
    public List<TalkingHeadRequestRoleItem> data = new List<TalkingHeadRequestRoleItem>();
}

[Serializable]
public class TalkingHeadLibsInfo
{
    public string md5;
}

public class TalkingHeadManager : MonoBehaviour
{
    /// <summary>
    /// Current role list; it stays null until Json2Instance or a list response assigns it, and
    /// FindRole dereferences it.
    /// </summary>
    private static TalkingHeadRequestRole requestRoleData = null;
    /// <summary>
    /// Previous list, put back when every requested item fails before any succeeds.
    /// </summary>
    private static TalkingHeadRequestRole lastRequestRoleData = null;
    private static TalkingHeadLibsInfo talkingHeadLibsInfo = null;
    /// <summary>
    /// Set once IsLibsOk has found and loaded the sidecar file, so the file is not read again after
    /// that.
    /// </summary>
    private static bool isCheckMdFile = false;

    /// <summary>
    /// Builds a custom role from a downloaded item. It creates the role's directory, copies the
    /// downloaded image as the icon, adds the role to CustomRoleData and saves it, then asks the
    /// other process to reload CustomRoleData. Every role created here gets the same fixed display
    /// name.
    /// </summary>
    public TalkingHeadRole CreateJsonData(TalkingHeadRequestRoleItem talkingHeadItem)
    {
        string name = "速成角色";
        TalkingHeadRole talkingheadRole = new TalkingHeadRole(name, Guid.NewGuid().ToString(), RoleType.TALKINGHEAD);
        // Replaces the id with the prefixed server id so that lookups through GetTalkingHeadId
        // match this role.
        talkingheadRole.id = talkingHeadItem.GetTalkingHeadId();
        FileUtils.CreateDirectory(talkingheadRole.GetDir());
        FileUtils.CopyFile(talkingHeadItem.GetDownloadPath(), talkingheadRole.icon);
        CustomRoleData.data.AddItem(talkingheadRole);
        // Saved before the cross-process call, because the remote Json2Instance reloads from the
        // file just written.
        CustomRoleData.Instance2Json();
        CdMsg.ProcessSender.Instance.DoProcessCall(new CdMsg.FunCall
        {
            Namespace = "AppMain",
            className = "CustomRoleData",
            MethodName = "Json2Instance"
        });
        return talkingheadRole;
    }

    public static TalkingHeadRequestRole RequestRoleData
    {
        get { return requestRoleData; }
        set { requestRoleData = value; }
    }

    public static bool FindRole(string id, out TalkingHeadRequestRoleItem role)
    {
        role = null;
        // An empty id or a null data list gives false; RequestRoleData itself must already be
        // non-null.
        if (!string.IsNullOrEmpty(id) && RequestRoleData.data != null)
        {
            role = RequestRoleData.data.Find(f => f.GetTalkingHeadId().Equals(id));
            return role != null;
        }
        return false;
    }

    public static string GetSelectedId()
    {
        SceneCache cache = SceneData.data.cache;
        // Returns the cached index only when the cache has a role type other than -1, a non-empty
        // index and tabIndex 1; otherwise it returns an empty string.
        if (cache != null && cache.roleType != -1 &&
            !string.IsNullOrEmpty(cache.roleIndex) && cache.tabIndex == 1)
        {
            return cache.roleIndex;
        }
        return "";
    }

    public static void Instance2Json()
    {
        // Writes the list to DataPath with pretty printing; any exception is only logged.
        try
        {
            string content = JsonUtility.ToJson(requestRoleData, true);
            File.WriteAllText(FilePath.DataPath + "/TalkingHeadRequestRoleSet.json", content, Encoding.UTF8);
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
        }
    }

    /// <summary>
    /// Always leaves requestRoleData non-null: a missing file, a null parse and an exception each
    /// give an empty list.
    /// </summary>
    public static void Json2Instance()
    {
        try
        {
            string path = FilePath.DataPath + "/TalkingHeadRequestRoleSet.json";
            bool isExits = File.Exists(path);
            if (isExits)
                requestRoleData = JsonUtility.FromJson<TalkingHeadRequestRole>(File.ReadAllText(path));
            if (!isExits || requestRoleData == null)
            {
                requestRoleData = new TalkingHeadRequestRole();
            }
        }
        catch (Exception e)
        {
            requestRoleData = new TalkingHeadRequestRole();
            Debug.LogError(e.ToString());
        }
    }

    public static bool IsNoUpdateLibs()
    {
        string md5 = GlobalConfigData.GlobalConfig().talkingHeadData.libsMd5;
        // True only when a recorded MD5 exists and equals the configured one.
        return talkingHeadLibsInfo != null
               && !string.IsNullOrEmpty(talkingHeadLibsInfo.md5)
               && talkingHeadLibsInfo.md5.Equals(md5);
    }

    public static bool IsNeedUpdateLibs()
    {
       // Only machines that pass the TensorRT GPU check can need an update. A missing or empty
       // record gives false, so a first install does not count as an update.
       if (YcnnTool.CheckTensorrtGPUValid()) 
        {
            string md5 = GlobalConfigData.GlobalConfig().talkingHeadData.libsMd5;
            return talkingHeadLibsInfo != null
                   && !string.IsNullOrEmpty(talkingHeadLibsInfo.md5)
                   && !talkingHeadLibsInfo.md5.Equals(md5);
        } 
        return false;
    }

    public static bool IsLibsOk()
    {
        bool isOk = talkingHeadLibsInfo != null && !string.IsNullOrEmpty(talkingHeadLibsInfo.md5);
        // A loaded record with an MD5 counts as ok. Otherwise the sidecar file is loaded the first
        // time it is found. While the file is absent, the check repeats on every call.
        if (!isOk && !isCheckMdFile)
        {
            if (File.Exists(FilePath.AssetsPath + "../TalkingHeadLibSum.json"))
            {
                Json2InstanceLibsInfo();
                isOk = talkingHeadLibsInfo != null && !string.IsNullOrEmpty(talkingHeadLibsInfo.md5);
                isCheckMdFile = true;
            }
        }
        return isOk;
    }

    /// <summary>
    /// Removes the sidecar file and sets an empty record, so IsLibsOk becomes false; isCheckMdFile
    /// keeps its value, so the file is not reread.
    /// </summary>
    private void DelLibSign()
    {
        File.Delete(FilePath.AssetsPath + "../TalkingHeadLibSum.json");
        talkingHeadLibsInfo = new TalkingHeadLibsInfo();
    }

    public static void Json2InstanceLibsInfo()
    {
        try
        {
            // The path points one level above AssetsPath with no separator inserted, so AssetsPath
            // needs its trailing separator. Like Json2Instance, this always leaves
            // talkingHeadLibsInfo non-null.
            string path = FilePath.AssetsPath + "../TalkingHeadLibSum.json";
            bool isExits = File.Exists(path);
            if (isExits)
                talkingHeadLibsInfo = JsonUtility.FromJson<TalkingHeadLibsInfo>(File.ReadAllText(path));
            if (!isExits || talkingHeadLibsInfo == null)
            {
                talkingHeadLibsInfo = new TalkingHeadLibsInfo();
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
            talkingHeadLibsInfo = new TalkingHeadLibsInfo();
        }
    }

    public static void Instance2JsonLibsInfo(string md5)
    {
        try
        {
            if (talkingHeadLibsInfo == null)
            {
                talkingHeadLibsInfo = new TalkingHeadLibsInfo();
            }
            // The in-memory MD5 changes even if the write below fails.
            talkingHeadLibsInfo.md5 = md5;
            string content = JsonUtility.ToJson(talkingHeadLibsInfo, true);
            File.WriteAllText(FilePath.AssetsPath + "../TalkingHeadLibSum.json", content, Encoding.UTF8);
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
        }
    }

    public void DownloadTalkingHeadRes()
    {
        // Marks the talking-head DLC as downloading first. If the mocap DLC is already downloaded,
        // installing or installed, the download is skipped and DllEnabled finishes at once.
        DlcFilesJson.SaveTalkingHeadState(DlcState.Downloading);

        if (DlcFilesJson.Data.mocapDlc.dlcState == DlcState.Downloaded.ToString() ||
            DlcFilesJson.Data.mocapDlc.dlcState == DlcState.Installing.ToString() ||
            DlcFilesJson.Data.mocapDlc.dlcState == DlcState.Installed.ToString())
        {
            DllEnabled();
            return;
        }
        // Downloads the configured archive, passing the configured MD5, with a completion callback
        // and a progress callback.
        AppManager.OtherDownload.StartDownload(
               GlobalConfigData.GlobalConfig().talkingHeadData.libsUrl,
               null,
               null,
               GlobalConfigData.GlobalConfig().talkingHeadData.libsMd5,
               null,
               finishDownloadTalkingHeadResCallBack,
               UpdateCallBack
               );
    }

    private void UpdateCallBack(long completeSize, long totalSize, long downloadSpeed, float progress)
    {
        // Queued onto the main thread through Loom before the progress notification is sent.
        Loom.QueueOnMainThread(UpdateCallBackMainThread, progress);
    }

    private void UpdateCallBackMainThread(object progress)
    {
        PureMVC.Patterns.Facade.Instance.SendNotification("UPDATE_TALKINGHEAD_DOWNLOAD_RES", progress);
    }

    private void finishDownloadTalkingHeadResCallBack(string fileName, object param, string url, bool isSuccess, bool isCopyFiles)
    {
        // On failure, sends DOWNLOAD_TALKINGHEAD_LIBS with false and logs analytics with a fixed
        // reason string.
        if (!isSuccess)
        {
            Debug.LogError("finishDownloadTalkingHeadResCallBack failed");
            PureMVC.Patterns.Facade.Instance.SendNotification("DOWNLOAD_TALKINGHEAD_LIBS", false);
            BI.BILog.Instance().LogEvent_LP_DOWNLOAD_MATERIAL_BUTTON("网络异常", false);
            return;
        }
        if(isCopyFiles)
        {
            // When the recorded libraries differ from the configured checksum, the archive is only
            // queued as a source and destination pair in HandlerInitFilesData and a restart is
            // requested below. Otherwise it is unzipped above AssetsPath and deleted.
            if (IsNeedUpdateLibs())
            {
                Config.HandlerFileInfo handlerFileInfo = new Config.HandlerFileInfo()
                {
                    srcPath = fileName,
                    dstPath = FilePath.AssetsPath + "../"
                };
                Config.HandlerInitFilesData.HandlerInitFiles().fileInfos.Add(handlerFileInfo);
                Config.HandlerInitFilesData.Instance2Json();
            }
            else
            {
                ZipFiles(fileName, FilePath.AssetsPath + "../");
                FileUtils.DeleteFile(fileName);
            }
        }
        // The sidecar has not changed since the check above, so both checks agree. Without an
        // update, DllEnabled records the new MD5 and the other process reloads SettingData.
        if(IsNeedUpdateLibs())
        {
            PureMVC.Patterns.Facade.Instance.SendNotification("NEED_RESTART_SOFTWARE");
        }
        else
        {
            DllEnabled();
            CdMsg.ProcessSender.Instance.DoProcessCall(new CdMsg.FunCall
            {
                Namespace = "AppMain",
                className = "SettingData",
                MethodName = "Json2Instance"
            });
        }
    }

    /// <summary>
    /// Writes the configured MD5 to the sidecar, which makes IsLibsOk true and IsNeedUpdateLibs
    /// false. It then notifies the UI, logs success, and stores the configured version with the
    /// Downloaded state.
    /// </summary>
    private void DllEnabled()
    {
        Instance2JsonLibsInfo(GlobalConfigData.GlobalConfig().talkingHeadData.libsMd5);
        PureMVC.Patterns.Facade.Instance.SendNotification("DOWNLOAD_TALKINGHEAD_LIBS", true);
        PureMVC.Patterns.Facade.Instance.SendNotification("SHOW_DOWNLOAD_TALKINGHEAD_FINISH", true);
        BI.BILog.Instance().LogEvent_LP_DOWNLOAD_MATERIAL_BUTTON("", true);
        AppMain.DlcFilesJson.Data.talkingHeadDlc.version = GlobalConfigData.GlobalConfig().talkingHeadData.version;
        AppMain.DlcFilesJson.SaveTalkingHeadState(AppMain.DlcState.Downloaded);
    }

    private void ZipFiles(string resDownloadFile, string targetDir)
    {
        // A missing archive is skipped without any message.
        if (File.Exists(resDownloadFile))
        {
            ZipUtils.UnZip(resDownloadFile, targetDir);
        }
    }

    public void DownloadTalkingHeadRoles(int count)
    {
        // Remembers how many roles were requested; the list callback compares it with how many
        // items the server returned.
        requestCount = count;
        HttpHelper.DownloadTalkingHeadRoles(count, DownloadTalkingHeadRolesCallBack);
    }

    /// <summary>
    /// Indices of roles whose failure still has to be reported; they are sent as single-role
    /// notifications on the first successful item.
    /// </summary>
    private List<int> sendNotification = new List<int>();
    /// <summary>
    /// Becomes true on the first successful item of a request; after that, each failure is reported
    /// at once.
    /// </summary>
    private bool isHaveRequestOk = false;
    private int requestCount = 0;

    private void DownloadTalkingHeadRolesCallBack(bool success, string result)
    {
        if (!success)
        {
            PureMVC.Patterns.Facade.Instance.SendNotification("DOWNLOAD_TALKINGHEAD_ROLES", success);
        }
        else
        {
            try
            {
                // Keeps the previous list so it can be restored if every item of the new request
                // fails.
                lastRequestRoleData = requestRoleData;
                requestRoleData = JsonUtility.FromJson<TalkingHeadRequestRole>(result);
                if (requestRoleData == null)
                {
                    requestRoleData = new TalkingHeadRequestRole();
                }
                sendNotification.Clear();
                isHaveRequestOk = false;
                string sessionId = Guid.NewGuid().ToString();
                // Indices the server did not return count as failures from the start; for example,
                // requesting 4 and getting 3 queues index 3.
                for (int i = requestRoleData.data.Count; i < requestCount; i++)
                {
                    sendNotification.Add(i);
                }

                for (int i = 0; i < requestRoleData.data.Count; i++)
                {
                    TalkingHeadRequestRoleItem item = requestRoleData.data[i];
                    item.index = i;
                    item.sessionId = sessionId;
                    // Each item goes in as the download param so the completion callback knows
                    // which role it belongs to.
                    AppManager.OtherDownload.StartDownload(
                        item.url,
                        null,
                        null,
                        null,
                        item,
                        finishDownloadTalkingHeadRolesCallBack,
                        null
                        );
                }
            }
            catch(Exception e)
            {
                Debug.LogError(e.ToString());
            }
        }
    }

    private void finishDownloadTalkingHeadRolesCallBack(string fileName, object param, string url, bool isSuccess, bool isCopyFiles)
    {
        TalkingHeadRequestRoleItem talkingHeadItem = param as TalkingHeadRequestRoleItem;
        if (isSuccess)
        {
            isHaveRequestOk = true;
            PureMVC.Patterns.Facade.Instance.SendNotification("UPDATE_TALKINGHEAD_ROLE_ICON", param);
            if (talkingHeadItem != null)
                BI.BILog.Instance().LogEvent_LP_GENERATE_MATERIAL(talkingHeadItem.sessionId, "", talkingHeadItem.index.ToString(),
                    talkingHeadItem.id.ToString(), talkingHeadItem.url.Substring(talkingHeadItem.url.LastIndexOf("/") + 1), true);
            // At least one role has now succeeded, so all queued failure indices are released and
            // the list is saved.
            foreach (int resultIndex in sendNotification)
            {
                PureMVC.Patterns.Facade.Instance.SendNotification("DOWNLOAD_SINGLE_TALKINGHEAD_ROLES", resultIndex);
            }
            sendNotification.Clear();

            Instance2Json();
        }
        else
        {
            if (talkingHeadItem != null)
                BI.BILog.Instance().LogEvent_LP_GENERATE_MATERIAL(talkingHeadItem.sessionId, "网络异常", talkingHeadItem.index.ToString(),
                    talkingHeadItem.id.ToString(), talkingHeadItem.GetName(), false);
            if (isHaveRequestOk)
            {
                // After a success, each failure is reported on its own right away.
                PureMVC.Patterns.Facade.Instance.SendNotification("DOWNLOAD_SINGLE_TALKINGHEAD_ROLES", ((TalkingHeadRequestRoleItem)param).index);
            }
            else
            {
                sendNotification.Add(((TalkingHeadRequestRoleItem)param).index);
                Debug.Log("count:" + sendNotification.Count);
                // Only when the queued failures reach the requested count, with nothing succeeded,
                // does the whole request fail and the previous list come back. For example,
                // request 4 and receive 3: index 3 is queued at once, and the third failed
                // download brings the count to 4.
                if (sendNotification.Count == requestCount)
                {
                    requestRoleData = lastRequestRoleData;
                    PureMVC.Patterns.Facade.Instance.SendNotification("DOWNLOAD_TALKINGHEAD_ROLES", false);
                }
            }
        }
    }

    public void SelectTalkingHeadRoles(List<int> ids)
    {
        HttpHelper.SelectTalkingHeadRoles(ids, SelectTalkingHeadRolesCallBack);
    }

    private void SelectTalkingHeadRolesCallBack(bool success, string result)
    {

    }

    /// <summary>
    /// True if the mocap DLC is in a finished state with the configured mocap version, or the
    /// talking-head DLC is downloaded, installed or done with the configured talking-head version.
    /// </summary>
    public bool CheckInstallState()
    {
        bool isTHMocapSame = false;
        DlcFileState thMocapDlc = DlcFilesJson.Data.mocapDlc;
        if (thMocapDlc != null)
        {
            bool dlcState = thMocapDlc.dlcState == DlcState.Installed.ToString() ||
                            thMocapDlc.dlcState == DlcState.Installed.ToString() ||
                            thMocapDlc.dlcState == DlcState.Done.ToString();
            bool version = thMocapDlc.version == GlobalConfigData.GlobalConfig().mocapData.version;
            isTHMocapSame = dlcState && version;
        }

        bool isTHLivePhotoSame = false;
        DlcFileState thLivePhotoDlc = DlcFilesJson.Data.talkingHeadDlc;
        if (thLivePhotoDlc != null)
        {
            bool dlcState = thLivePhotoDlc.dlcState == DlcState.Downloaded.ToString() ||
                            thLivePhotoDlc.dlcState == DlcState.Installed.ToString() ||
                            thLivePhotoDlc.dlcState == DlcState.Done.ToString();
            bool version = thLivePhotoDlc.version == GlobalConfigData.GlobalConfig().talkingHeadData.version;
            // A talking-head DLC in a finished state but with another version is saved back as
            // None, so it counts as not installed.
            if (dlcState && !version)
            {
                DlcFilesJson.SaveTalkingHeadState(DlcState.None);
            }
            isTHLivePhotoSame = dlcState && version;
        }
        return isTHMocapSame || isTHLivePhotoSame;
    }

}
