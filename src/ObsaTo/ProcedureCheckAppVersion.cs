/*
 * Runs the app version check after launch. When the checker reports false, the next update moves
 * to ProcedureForceUpdate if either live app flag is set, and to ProcedureDownloadRes otherwise. A
 * true result calls AppInternalResVersionBig, which is empty, so no state change follows.
 */
using System.Collections;
using JYCommon;
using UnityEngine;

namespace ObsaTo
{
    public class ProcedureCheckAppVersion : JYProcedureBase
    {
        private bool m_ShouldChangeState;
         
        public override void OnEnter(IFsm<ProcedureManager> procedureOwner)
        {
            base.OnEnter(procedureOwner);

            // Reset on every entry so a re-entered procedure does not switch at once.
            m_ShouldChangeState = false;

            // 初始化UI
            InitUI();

            // The check runs as a coroutine on the app manager. Its callback only sets a flag, and
            // the actual switch happens in OnUpdate.
            AppManager.appAppManager.StartCoroutine(BeginCheckAppVersion());
        }

        public override void OnUpdate(IFsm<ProcedureManager> procedureOwner, float elapseSeconds, float realElapseSeconds)
        {
            if (m_ShouldChangeState)
            {
                if (AppVar.IsFentaroLive || AppVar.IsNewPriveniaLive)
                {
                    ChangeState<ProcedureForceUpdate>(procedureOwner); // 每次都热更
                }
                else
                {
                    ChangeState<ProcedureDownloadRes>(procedureOwner); // 每次都热更
                }
            }
        }

        public IEnumerator BeginCheckAppVersion()
        {
            yield return AppVersionChecker.CheckAppVersion(OnCheckAppVersionFinish);
        }

        private void OnCheckAppVersionFinish(bool result)
        { 
            if (result)
            {
                AppInternalResVersionBig();
                return;
            }
            m_ShouldChangeState = true;
        }
        private void AppInternalResVersionBig()
        {
        }
        private void InitUI()
        {
        }
    }
}
