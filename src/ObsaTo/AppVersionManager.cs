/*
 * MonoBehaviour holding the current app and resource versions. Awake fills in Application.version
 * and resource version 1 when nothing is set yet. CheckAppVersion stores its callback and reads
 * the packaged version file; the read's callback replaces both versions only when both were read,
 * then reports false.
 */
using LitJson;
using UnityEngine;


namespace ObsaTo
{
    public class AppVersionManager : MonoBehaviour
    {
        /// <summary>
        /// App版本检查回调
        /// </summary>
        private System.Action<bool> checkCallBack;
        /// <summary>
        /// 资源版本更新回调
        /// </summary>
        private System.Action updateCallBack;
        /// <summary>
        /// App版本信息
        /// </summary>
        public AppVersion CurrentAppVersion { get; private set; }

        /// <summary>
        /// 资源版本信息
        /// </summary>
        public ResVersion CurrentResVersion { get; set; }

        /// <summary>
        /// UserData 路径下的AppVersion
        /// </summary>
        private AppVersion PersistentAppVersion { get; set; }

        /// <summary>
        /// UserData 路径下的资源版本信息
        /// </summary>
        private ResVersion PersistentAssetsResVersion { get; set; }
        /// <summary>
        /// 安装包内部App版本，用于判断包里的版本号和已经安装的资源版本是否一致。不一致的话需要拷贝到UserData下的StreamingAssets
        /// </summary>
        public AppVersion StreamingAppVersion { get; private set; }

        /// <summary>
        /// 安装包内部资源版本
        /// </summary>
        public ResVersion StreamingAssetsResVersion { get; private set; }


        private void Awake()
        {
            if (CurrentAppVersion == null)
            {
                // Application.version must parse as an AppVersion, otherwise Awake throws
                // ArgumentException.
                CurrentAppVersion = new AppVersion(Application.version);
            }
            if (CurrentResVersion == null)
            {
                CurrentResVersion = new ResVersion( 1);
            }
            
        }

        public void CheckAppVersion(System.Action<bool> checkCallBack)
        {
            // Stored before the read because ReadResVersionAssetFile calls back synchronously,
            // within this call.
            this.checkCallBack = checkCallBack;
            ResVersionFileReaderAndWriter.ReadResVersionAssetFile(InitAppInternalResVersionCallBack);
        }



        private void InitAppInternalResVersionCallBack(AppVersion appVersion, ResVersion resVersion)
        {
            // A missing file gives two nulls, so the Awake defaults stay in place.
            if (resVersion != null && appVersion != null)
            {
                CurrentAppVersion = appVersion;
                CurrentResVersion = resVersion;
            }

            // Always passes false, whether or not the versions were replaced.
            checkCallBack?.Invoke(false);
        }



    }


}
