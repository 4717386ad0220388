using System;
using System.Collections.Generic;
using UnityEngine;

namespace JYCommon
{
    /// <summary>
    /// Builds the procedure machine from every procedure of this assembly and starts it with the entrance procedure
    /// once the managers are up; FsmManager updates the current procedure every frame.
    /// </summary>
    public class ProcedureManager : MonoBehaviour
    {
        public string entranceProcedure = "ObsaTo.ProcedureLaunch";

        private void Start()
        {
            List<ProcedureBase> procedures = new List<ProcedureBase>();
            Type entrance = null;
            foreach (Type type in typeof(ProcedureBase).Assembly.GetTypes())
            {
                if (type.IsSubclassOf(typeof(ProcedureBase)) && !type.IsAbstract)
                {
                    procedures.Add((ProcedureBase)Activator.CreateInstance(type));
                    if (type.FullName == entranceProcedure)
                    {
                        entrance = type;
                    }
                }
            }
            if (entrance == null)
            {
                throw new InvalidOperationException("Entrance procedure '" + entranceProcedure + "' is invalid.");
            }
            IFsm<ProcedureManager> procedureFsm = AppManager.Fsm.CreateFsm("Procedure", this, procedures.ToArray());
            ((Fsm<ProcedureManager>)procedureFsm).ChangeState(entrance);
        }
    }
}
