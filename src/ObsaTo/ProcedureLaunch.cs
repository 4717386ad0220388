/*
 * Entry procedure that loads user data from JSON on enter and moves to ProcedureCheckAppVersion on
 * the first update.
 */
using UnityEngine;
using JYCommon;
using Login;
using Newtonsoft.Json;

namespace ObsaTo
{
    public class ProcedureLaunch : JYProcedureBase
    {
        private IFsm<ProcedureLaunch> m_InternalFsm;
        private bool m_ShouldChangeState;

        public override void OnEnter(IFsm<ProcedureManager> procedureOwner)
        {
            base.OnEnter(procedureOwner);
            SetInitConfig();
            // Set right after loading, so the switch happens on the first OnUpdate.
            m_ShouldChangeState = true;
        }
        private void SetInitConfig()
        {
            UserData.Json2Instance();
        }
        public override void OnUpdate(IFsm<ProcedureManager> procedureOwner, float elapseSeconds, float realElapseSeconds)
        {
            if (m_ShouldChangeState)
            {
                ChangeState<ProcedureCheckAppVersion>(procedureOwner);
            }
        }
    }
}
