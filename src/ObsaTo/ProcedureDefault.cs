/*
 * The last startup procedure here, and the only one that enables UI. On entry it asks whichever
 * message manager instances exist for account data. When the split config is set, it also
 * schedules LoadLiveToolUIScene after one second and sends a process call to change the main
 * scene. Both re-enter hooks are overridden as no-ops, so calling them here does not throw.
 */
using JYCommon;
using AppMain;
using CdMsg;
using UnityEngine;

namespace ObsaTo
{
    public class ProcedureDefault : JYProcedureBase
    {
        /// <summary>
        /// Held only while this procedure is active and cleared in OnLeave.
        /// </summary>
        private IFsm<ProcedureManager> m_CachedProcedureOwner;

        public override bool CanUseUI
        {
            get { return true; }
        }

        public override void OnEnter(IFsm<ProcedureManager> procedureOwner)
        {
            base.OnEnter(procedureOwner);
            m_CachedProcedureOwner = procedureOwner;
            if (FentaroMsgManager.Instance != null)
            {
                FentaroMsgManager.Instance.SendRequestAccountFentaroMsg();
            }

            if (PriveniaMsgManager.Instance != null)
            {
                PriveniaMsgManager.Instance.SendRequestAccountPriveniaMsg();
                PriveniaMsgManager.Instance.SendCacheRoleInfoWithPriveniaMsg();
            }

            if (Config.GlobalOtherConfig.IsSplit)
            {
                AppManager.appAppManager.Invoke("LoadLiveToolUIScene", 1f);
                
                
                // The empty namespace together with the class and method names identify the
                // handler the process call targets.
                ProcessSender.Instance.DoProcessCall(new FunCall()
                {
                    Namespace = "",
                    className = "Menu2ViewProcessHandler",
                    MethodName = "ChangeMainScene"
                });

            }
            
        }

        public override void OnLeave(IFsm<ProcedureManager> procedureOwner, bool isShutdown)
        {
            m_CachedProcedureOwner = null;
            base.OnLeave(procedureOwner, isShutdown);
        }

        public override void OnReenterLoginScene()
        {
        }
        public override void OnReenterLoginUI()
        {
        }
    }
}
