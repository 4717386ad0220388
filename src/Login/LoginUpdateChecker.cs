using ForceUpdate;
using UnityEngine;

namespace Login
{
    /// <summary>
    /// The launcher's update check: at start it asks the update service and lets LoginPanel go on only when neither a
    /// forced nor a silent update is due; otherwise the launcher quits, as the menu's forced-update step does.
    /// </summary>
    public class LoginUpdateChecker : MonoBehaviour
    {
        void Start()
        {
            new ForceUpdateManager().SendMessage(UpdateCallBack);
        }

        private void UpdateCallBack(ForceUpdateInfo forceUpdateInfo)
        {
            bool isContinue = !(forceUpdateInfo.IsForceUpdate() || forceUpdateInfo.IsSilentUpdate());
            LoginPanel.Instance().UpdateCallBack(isContinue);
            if (!isContinue)
            {
                Application.Quit();
            }
        }
    }
}
