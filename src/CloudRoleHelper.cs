/*
 * Moves role models between local storage and a cloud service through HttpHelper, and reports
 * outcomes with toast messages. A download fetches a role's detail record, downloads its zip to
 * the temp folder and unpacks it into the directory of a role rebuilt from the returned config. An
 * upload checks a quota, zips the role directory, sends icon and zip to the CDN in parallel with
 * separate tokens, and registers the metadata only after both transfers have reported back.
 * Results go to success and failure callbacks that receive the role.
 */
using UnityEngine;
using static HttpHelper;
using Cloud;
using LitJson;
using System.IO;

internal class CloudRoleHelper
{
    /// <summary>
    /// Entry point for a download. It fetches the detail record for role.id, reads resourceConfig
    /// (a JSON string of role settings) and resourceUrl from it, and hands both to DownlaodRoelRes.
    /// A null role returns without invoking either callback.
    /// </summary>
    public static void DownlaodModel(AppMain.BaseRoleJson role, System.Action<AppMain.BaseRoleJson> successCb, System.Action<AppMain.BaseRoleJson> failCb)
    {
        if (role == null)
        {
            return;
        }
        HttpHelper.GetDetailResData(role.id, (rspObj) =>
        {
            var rsp = (HttpRsp)rspObj;
            if (rsp.succ)
            {
                var obj = Newtonsoft.Json.Linq.JObject.Parse(rsp.data);
                if (obj != null)
                {
                    var resourceConfig = obj["resourceConfig"].ToString();
                    DownlaodRoelRes(obj["resourceUrl"].ToString(), role, resourceConfig, successCb, failCb);
                }
            }
            else
            {
                // The server's message is shown when there is one; DownloadError falls back to its
                // default text when the message is empty.
                DownloadError(role.id, rsp.data);
                failCb?.Invoke(role);
            }

        });
        // The click event is logged whatever the request's outcome, using the role's name and
        // type.
        BI.BILog.Instance().LogEvent_CLICK_DOWNLOAD_BUTTON(role.name, role.GetRoleType().ToString());
    }


    private static void DownlaodRoelRes(string url, AppMain.BaseRoleJson role, string json, System.Action<AppMain.BaseRoleJson> successCb, System.Action<AppMain.BaseRoleJson> failCb)
    {
        // The temp path comes only from role.id, so two downloads of the same role use the same
        // zip path.
        string zipPath =  FilePath.TempPath + role.id + ".zip";
        HttpHelper.HttpDownload.DownloadAsyn(url, zipPath, (rspObj) =>
        {
            var rsp = (HttpRsp)rspObj;
            // A fresh role of role's runtime type is built from the config JSON. The archive
            // unpacks into the directory this new config describes, and the new object, not role,
            // goes to successCb.
            AppMain.BaseRoleJson obj = JsonUtility.FromJson(json, role.GetType()) as AppMain.BaseRoleJson;
            // Unzipping runs only after a successful download. A failed unzip also takes the
            // failure branch, which passes the original role.
            if (rsp.succ && ZipUtils.UnZip(zipPath, obj.GetDir()))
            {
                successCb?.Invoke(obj);
            }
            else
            {
                DownloadError(role.id, rsp.data);
                failCb?.Invoke(role);
            }
        });
    }

    public static void ModifyDataConfig(AppMain.BaseRoleJson role, bool rename = false)
    {
        // The copy that is sent has modelAddress set to role.id.
        AppMain.BaseRoleJson sendData = role.Clone();
        sendData.modelAddress = role.id;
        var cloneStr = JsonUtility.ToJson(sendData);
        // With rename true, null goes in place of the serialized config, so role.name is the only
        // new data in the request. The result is reported only by toast; this method takes no
        // callbacks.
        HttpHelper.ModifyCloudDataConfig(role.id, rename ? null : cloneStr, null, role.name, (rspObj) =>
        {
            var rsp = (HttpRsp)rspObj;
            if (rsp.succ)
            {
                AppManager.Toast.NormalToast("更新成功", 2);
            }
            else
            {
                AppManager.Toast.NormalToast("更新失败，请重试", 2);
            }
        });
    }

    public static void UploadModelToCloud<T>(T role, System.Action<AppMain.BaseRoleJson> successCb, System.Action<AppMain.BaseRoleJson> failCb) where T : AppMain.BaseRoleJson
    {
        // Asks the server whether another upload is allowed before any zipping starts. rsp.data
        // must be the text true or false for bool.Parse.
        HttpHelper.CheckFileUploadEnable((rspObj) =>
        {
            var rsp = (HttpRsp)rspObj;
            if (rsp.succ)
            {
                if (bool.Parse(rsp.data))
                {
                    DoUploadStep_1(role, successCb, failCb);
                }
                else
                {
                    AppManager.Toast.NormalToast("上传失败，云端模型数量已达到上限", 2f);
                    failCb?.Invoke(role);
                }
            }
            else
            {
                // A failed check shows the server's message when present, otherwise a generic
                // retry text.
                string str = string.IsNullOrEmpty(rsp.data) ? "上传失败，请重试" : rsp.data;
                AppManager.Toast.NormalToast(str, 2f);
                failCb?.Invoke(role);
            }
        });
    }

    private static void DoUploadStep_1<T>(T role, System.Action<AppMain.BaseRoleJson> successCb, System.Action<AppMain.BaseRoleJson> failCb) where T : AppMain.BaseRoleJson
    {
        var zipFilePath = FilePath.TempPath + role.id + ".zip";
        if (ZipUtils.ZipPath(role.GetDir(), zipFilePath))
        {
            var zipFile = new FileInfo(zipFilePath);

            // The cap is 1024 * 1024 * 30 = 31,457,280 bytes, so a zip of 31,457,281 bytes is
            // rejected.
            if (zipFile.Length > (1024 * 1024 * 30L))
            {
                Debug.Log("Zip file size:" + zipFile.Length);
                AppManager.Toast.NormalToast("上传失败，请将压缩包控制在30M内", 2f);
                failCb?.Invoke(role);
                return;
            }

            // Both tokens are fetched before any transfer starts, so a missing token aborts before
            // anything is uploaded.
            var iconToken = HttpHelper.GetUploadToken(CloudFileType.png, CloudBizName.virtualUserResource);
            var zipToken = HttpHelper.GetUploadToken(CloudFileType.zip, CloudBizName.virtualUserResource);
            if (string.IsNullOrEmpty(iconToken) || string.IsNullOrEmpty(zipToken))
            {
                UploadError(role.id, "上传失败，请重试");
                failCb?.Invoke(role);
                return;
            }

            // Both lambdas below capture these four flags, so each completion sees what the other
            // has already recorded. Example: if the icon finishes first, DoUploadStep_2 sees
            // zipCdn false and does nothing; when the zip finishes, both flags are true and the
            // metadata step runs.
            bool iconCdn = false;
            bool iconCdnSucc = false;
            bool zipCdn = false;
            bool zipCdnSucc = false;

            HttpHelper.UploadFileToCDN(iconToken, role.GetIcon(), (rspObj) =>
            {
                var rsp = (HttpRsp)rspObj;
                iconCdn = true;
                iconCdnSucc = rsp.succ;
                DoUploadStep_2<T>(iconCdn, iconCdnSucc, zipCdn, zipCdnSucc, role, iconToken, zipToken, successCb, failCb);
            });
            HttpHelper.UploadFileToCDN(zipToken, zipFilePath, (rspObj) =>
            {
                var rsp = (HttpRsp)rspObj;
                zipCdn = true;
                zipCdnSucc = rsp.succ;
                DoUploadStep_2<T>(iconCdn, iconCdnSucc, zipCdn, zipCdnSucc, role, iconToken, zipToken, successCb, failCb);
            });
        }
        else
        {
            UploadError(role.id, "上传失败，请重试");
            failCb?.Invoke(role);
        }
    }

    /// <summary>
    /// Joins the two parallel CDN uploads. It does nothing until both have reported, then either
    /// registers the model with both tokens and a copy of the role whose modelAddress is role.id,
    /// or shows a failure toast and calls failCb if either upload failed.
    /// </summary>
    public static void DoUploadStep_2<T>(bool iconCdn,bool iconCdnSucc, bool zipCdn,bool zipCdnSucc, T role, string iconToken, string zipToken, System.Action<AppMain.BaseRoleJson> successCb, System.Action<AppMain.BaseRoleJson> failCb) where T : AppMain.BaseRoleJson
    {
        if (iconCdn && zipCdn)
        {
            if (iconCdnSucc && zipCdnSucc)
            {
                AppMain.BaseRoleJson sendData = role.Clone();
                sendData.modelAddress = role.id;
                HttpHelper.UploadDataToCloud(role.id, role.name, role.GetCloudResType(), iconToken, zipToken, JsonUtility.ToJson(sendData), "1", (rsp) =>
                {
                    UploadModelFinish(role, (HttpRsp)rsp, successCb, failCb);
                });
            }
            else
            {
                UploadError(role.id, "上传失败，请重试");
                failCb?.Invoke(role);
            }
        }
    }

    /// <summary>
    /// On success the role is marked as stored in the cloud before successCb runs, so the callback
    /// sees isCloud true. On failure failCb is called without a toast.
    /// </summary>
    private static void UploadModelFinish(AppMain.BaseRoleJson role, HttpHelper.HttpRsp rsp, System.Action<AppMain.BaseRoleJson> successCb, System.Action<AppMain.BaseRoleJson> failCb)
    {
        if (rsp.succ)
        {
            role.isCloud = true;
            if (successCb != null)
            {
                successCb(role);
            }
            AppManager.Toast.NormalToast("上传完成", 2f);
        }
        else
        {
            if(failCb != null)
            {
                failCb(role);
            }
        }
    }

    public static void RemoveModelFromCloud(AppMain.BaseRoleJson role, System.Action<AppMain.BaseRoleJson> successCb, System.Action<AppMain.BaseRoleJson> failCb)
    {
        // Deletes role.id from the cloud. On success isCloud is cleared before successCb runs.
        HttpHelper.RemoveResFromCloud(role.id, (rspObj) =>
        {
            var rsp = (HttpRsp)rspObj;
            if (rsp.succ)
            {
                role.isCloud = false;
                if (successCb != null)
                {
                    successCb(role);
                }
                AppManager.Toast.NormalToast("删除成功", 2f);
            }
            else
            {
                RemoveError(rsp.data);
                if (failCb != null)
                {
                    failCb(role);
                }
            }
        });
    }

    /// <summary>
    /// Each error helper replaces a null or empty message with its default text before showing it,
    /// so an empty rsp.data still produces a readable toast.
    /// </summary>
    private static void UploadError(string id, string str = "上传失败，请重试")
    {
        if (string.IsNullOrEmpty(str))
        {
            str = "上传失败，请重试";
        }
        AppManager.Toast.NormalToast(str, 2f);
    }

    private static void DownloadError(string id, string str = "下载失败，请重试")
    {
        if (string.IsNullOrEmpty(str))
        {
            str = "下载失败，请重试";
        }
        AppManager.Toast.NormalToast(str, 2f);
    }

    private static void RemoveError(string str = "云端删除失败，请重试")
    {
        if (string.IsNullOrEmpty(str))
        {
            str = "云端删除失败，请重试";
        }
        AppManager.Toast.NormalToast(str, 2f);
    }
}
