/*
 * Routes three PureMVC notifications to the PanelLive2DSettingView found on the GameObject given
 * as view component. show_live2dSetting with true activates the panel. With false, it closes an
 * active panel without a dialog. QUIT_MENU_PROCESS saves both sub-views without closing anything.
 * hide_allPopupPanel opens the exit confirmation for an active panel with rollback enabled.
 */
using System.Collections.Generic;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PanelLive2DSettingMediator : Mediator
{
    public new const string NAME = "PanelLive2DSettingMediator";
    private PanelLive2DSettingView View;

    public PanelLive2DSettingMediator(object viewComponent) : base(NAME, viewComponent)
    {
        // The cast throws if the view component is not a GameObject; View is null if the component
        // is absent.
        View = ((GameObject) ViewComponent).GetComponent<PanelLive2DSettingView>();
    }

    public override void HandleNotification(INotification notification)
    {
        switch (notification.Name)
        {
            case "show_live2dSetting":
            {
                // The body is unboxed as bool, so a notification with any other body type throws
                // here.
                if ((bool)notification.Body)
                {
                    View.gameObject.SetActive(true);
                }
                else if(View.gameObject.activeInHierarchy)
                {
                    // The save button already saved both sub-views before sending false, so this
                    // path only hides the panel and reports completion.
                    View.OnBtnExitClick(true);
                }
            }
                break;
            case "QUIT_MENU_PROCESS":
            {
                // Runs whether or not the panel is active, and closes nothing.
                View.physicsView.CheckAndSaveData();
                View.calibrationView.CheckAndSaveData();
            }
                break;
            case "hide_allPopupPanel":
            {
                if (View.gameObject.activeInHierarchy)
                {
                    // isSwitch is false, so the user is asked first; choosing to keep editing then
                    // sends rollback_lastroleindex.
                    View.OnBtnExitClick(true, true);
                }
            }
                break;
        }
    }

    /// <summary>
    /// These names must match the case labels in HandleNotification, or the notifications never
    /// arrive.
    /// </summary>
    public override IList<string> ListNotificationInterests()
    {
        List<string> notificationInterests = new List<string>();
        notificationInterests.Add("show_live2dSetting");
        notificationInterests.Add("QUIT_MENU_PROCESS");
        notificationInterests.Add("hide_allPopupPanel");

        return notificationInterests;
    }

    public override void OnRegister()
    {
    }

    public override void OnRemove()
    {
    }
}
