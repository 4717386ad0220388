/*
 * Creates one instance on first use and passes PSD role-upload results to the BI role-upload
 * event, labelled as a PSD role.
 */
using BI;
using GPUTools.Painter.Scripts;
using GPUTools.Physics.Scripts.Colliders;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace AppMain
{
    public class PsdCreateStateManager
    {
        private static PsdCreateStateManager instance;
        public static PsdCreateStateManager Instance()
        {
            if (instance == null)
            {
                instance = new PsdCreateStateManager();
            }
            return instance;
        }

        public void BILog(string error_msg, PsdCreateError error_code, bool isSuccess)
        {
            var roleType = "psd角色";
            // The error code is sent as its enum member name.
            BI.BILog.Instance().LogEvent_ROLE_UPLOAD(error_msg, roleType, error_code.ToString(), isSuccess);
        }

    }
}
