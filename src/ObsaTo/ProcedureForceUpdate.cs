/*
 * Asks the force-update manager for update info. It quits the app when a forced or silent update
 * is indicated, and otherwise moves to ProcedureDownloadRes on the next update.
 */
using System.Collections;
using JYCommon;
using UnityEngine;

namespace ObsaTo
{
    public class ProcedureForceUpdate : JYProcedureBase
    {
        private bool m_ShouldChangeState;


        public override void OnEnter(IFsm<ProcedureManager> procedureOwner)
        {
            base.OnEnter(procedureOwner);

            m_ShouldChangeState = false;

            AppManager.appAppManager.StartCoroutine(CheckNeedForceUpdate());
        }

        public override void OnUpdate(IFsm<ProcedureManager> procedureOwner, float elapseSeconds, float realElapseSeconds)
        {
            if (m_ShouldChangeState)
            {
                ChangeState<ProcedureDownloadRes>(procedureOwner);
            }
        }

        private IEnumerator CheckNeedForceUpdate()
        {
            // The reply arrives through UpdateCallBack; the coroutine itself only yields once.
            AppManager.ForceUpdateManager.SendMessage(UpdateCallBack);
            yield return null;
        }


        private void UpdateCallBack(ForceUpdate.ForceUpdateInfo forceUpdateInfo)
        {
            if (forceUpdateInfo.IsForceUpdate() || forceUpdateInfo.IsSilentUpdate())
            {
                // No state change is requested on this path; the app quits instead.
                AppManager.QuitGame();
            }
            else
            {
                OnFinish();
            }
        }

        private void OnFinish()
        {
            m_ShouldChangeState = true;
        }
    }
}
