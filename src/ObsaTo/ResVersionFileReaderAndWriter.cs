/*
 * Reads Version/version.json under FilePath.AssetsPath synchronously and passes the parsed app and
 * resource versions to the callback before returning. A missing file gives a (null, null)
 * callback. Malformed content is not caught, so AppVersion's ArgumentException or int.Parse's
 * FormatException reaches the caller.
 */
using LitJson;
using System.IO;
using UnityEngine;

namespace ObsaTo
{

    public static class ResVersionFileReaderAndWriter
    {
        private static string versionName = "Version/version.json";

        /// <summary>
        /// A null callback only logs an error and returns without reading the file.
        /// </summary>
        public static void ReadResVersionAssetFile(System.Action<AppVersion, ResVersion> callBack)
        {
            if (callBack == null)
            {
                Debug.LogError("ReadResVerisonAssetFile Error:callBack is null");
                return;
            }
            string localResVersionFilePath = FilePath.AssetsPath + versionName;
            Debug.Log("ReadResVerisonAssetFile localResVersionFilePath:" + localResVersionFilePath);
            if (File.Exists(localResVersionFilePath))
            {
                JsonData jsonResult = JsonMapper.ToObject(new JsonReader(File.ReadAllText(localResVersionFilePath)));

                AppVersion appVersion = new AppVersion(jsonResult["ClientVersion"].ToString());
                // ResVersion must be an integer or integer text, e.g.
                // {"ClientVersion":"1.2.3","ResVersion":5}.
                ResVersion resVersion = new ResVersion(int.Parse(jsonResult["ResVersion"].ToString()));
                Debug.Log("ReadResVerisonAssetFile:" + appVersion.AppVersionStr + "," + resVersion.ResVersionStr);
                if (callBack != null)
                {
                    callBack( appVersion,  resVersion);
                }
            }
            else
            {
                Debug.Log(string.Format("local res version file is not exist path:{0}", localResVersionFilePath));
                if (callBack != null)
                {
                    callBack(null, null);
                }
            }
        }






    }


}
