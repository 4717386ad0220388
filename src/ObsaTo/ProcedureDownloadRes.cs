/*
 * Loads material brief info for the PC kpn type, then starts the global config download and the
 * startup config request together. Each callback sets its own done flag, and whichever finishes
 * second calls DataUpdate. DataUpdate runs the data version update only when that function is
 * enabled, then sets the state flag so OnUpdate moves to ProcedureHandlerFiles. If Init fails,
 * neither request starts and the procedure stays here.
 */
using System;
using AppMain;
using JYCommon;
using ObsaTo.Cloud;
using Newtonsoft.Json;
using UnityEngine;
using Config;
using Random = UnityEngine.Random;
using static HttpHelper;


namespace ObsaTo
{
    public class ProcedureDownloadRes : JYProcedureBase
    {
        private bool m_ShouldChangeState;
        
        bool globalConfigDone = false;
        bool startUpConfigDone = false;


        public override void OnEnter(IFsm<ProcedureManager> procedureOwner)
        {
            base.OnEnter(procedureOwner);

            m_ShouldChangeState = false;
            
            CloudDataManager.UploadLocalLogToServer();

            AppManager.MDManager.Init(MaterialKpnType.FENTARO_APP_LIVE_PC,isSuccess =>
            {
                if (isSuccess)
                {
                    ConfigDownload.UpdateDownloadConfig(GetClobalConfigFinishCallback);
                    HttpHelper.GetAppStartUpConfig(GetStartUpConfigCallBack);
                }
            });
        }

        private void GetClobalConfigFinishCallback(int id, bool isSuccess)
        {
            // Set regardless of isSuccess, so a failed config download still lets startup
            // continue.
            globalConfigDone = true;
            if (globalConfigDone && startUpConfigDone)
            {
                DataUpdate();
            }
        }

        private void GetStartUpConfigCallBack(object rspObj)
        {
            HttpRsp rsp = (HttpRsp)rspObj;
            if (rsp.succ)
            {
                // A failed or empty response is ignored but still counts as done.
                AppStartUpConfigModel model = JsonConvert.DeserializeObject<AppStartUpConfigModel>(rsp.data);
                if (model != null)
                {
                    GlobalConfigData.SetAppStartUpConfig(model.data);
                }
            }
            startUpConfigDone = true;
            if (globalConfigDone && startUpConfigDone)
            {
                DataUpdate();
            }
            
        }

        private void DataUpdate()
        {
            if (GlobalConfigData.GlobalConfig().FunEnabled(FuncId.WelteriaDataVerUpdateEnable))
            {
                // The loading UI is sent UploadDone(false) here and UploadDone(true) later from
                // DataUpdateDone.
                LoadingSceneUI.GetInstance().UploadDone(false);
                AppManager.CustomHumanDownloadManager.DataVerUpdate(DataUpdateDone);
            }
            else
            {
                DataUpdateDone();
            }
        }

        private void DataUpdateDone()
        {
            m_ShouldChangeState = true;

            LoadingSceneUI.GetInstance().UploadDone(true);
        }
        
        public override void OnUpdate(IFsm<ProcedureManager> procedureOwner, float elapseSeconds, float realElapseSeconds)
        {
            if (m_ShouldChangeState)
            {
                ChangeState<ProcedureHandlerFiles>(procedureOwner);
            }
        }
    }
}
