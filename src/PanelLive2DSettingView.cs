/*
 * Top-level Live2D settings panel owning the physics and calibration sub-views. The save button
 * saves both sub-views and sends show_live2dSetting false, which the mediator turns into
 * OnBtnExitClick(true). The exit button opens a confirmation dialog first.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PanelLive2DSettingView : MonoBehaviour
{
    public Live2DPhysicsView physicsView;
    public Live2DModelCalibrationView calibrationView;

    public Button exitBtn;
    public Button saveBtn;

    private void Awake()
    {
        // Assigning with = replaces any earlier click handler on these EventListeners.
        EventListener.Get(exitBtn.gameObject).onClick = e =>
        {
            OnBtnExitClick();
        };
        
        EventListener.Get(saveBtn.gameObject).onClick = e =>
        {
            physicsView.CheckAndSaveData();
            calibrationView.CheckAndSaveData();
            
            Facade.Instance.SendNotification("show_live2dSetting", false);
        };   
    }

    /// <summary>
    /// isSwitch closes at once with a toast and makes no save call here. Otherwise a two-button
    /// dialog decides, and rollBack only affects its cancel button.
    /// </summary>
    public void OnBtnExitClick(bool isSwitch = false, bool rollBack = false)
    {
        if (isSwitch)
        {
            AppManager.Toast.AddItem(true, "保存成功", 2f);
            gameObject.SetActive(false);
            Facade.Instance.SendNotification("finish_uploadrole");
        }
        else
        {
            // Confirm saves both sub-views before hiding the panel and reporting
            // finish_uploadrole. Cancel keeps the panel open.
            messageBox_manager.getDoubleButton("取消匹配", "确定要退出编辑吗？", "确定", "继续编辑", delegate()
            {
                messageBox_manager.Close();
                
                physicsView.CheckAndSaveData();
                calibrationView.CheckAndSaveData();
                gameObject.SetActive(false);
                Facade.Instance.SendNotification("finish_uploadrole");
            }, delegate()
            {
                // Only callers passing rollBack true, such as hide_allPopupPanel, ask for the
                // previous role index to be restored.
                if(rollBack)
                    Facade.Instance.SendNotification("rollback_lastroleindex");
                
                messageBox_manager.Close();
            }, true);
        }
    }
}
