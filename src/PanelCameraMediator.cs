/*
 * Forwards three camera-panel notifications, each with a bool body, to PanelCameraView methods for
 * the camera update state, the loading state and the camera-window toggle.
 */
using System.Collections;
using System.Collections.Generic;
using PureMVC.Patterns;
using UnityEngine;

public class PanelCameraMediator : Mediator
{
    public new const string NAME = "PanelCameraMediator";
    PanelCameraView View;
    public PanelCameraMediator(object viewComponent) : base("PanelCameraMediator", viewComponent)
    {
        // The view component must be a GameObject holding a PanelCameraView; nothing here checks
        // for null.
        View = ((GameObject)ViewComponent).GetComponent<PanelCameraView>();
        Debug.Log("panel mediator");
    }

   
    public override void HandleNotification(PureMVC.Interfaces.INotification notification)
    {
        switch (notification.Name)
        {
            case "show_camera":
                // A body that is not a bool makes the cast throw an InvalidCastException.
                bool isShow = (bool)notification.Body;
                View.SetUpdateCam(isShow);
                break;
            case "loading_camera":
                bool isLoading = (bool)notification.Body;
                View.OnLoadingCam(isLoading);
                break;
            case "switch_camWndBtn":
                bool isSwitch = (bool)notification.Body;
                View.SwitchCamWndTg(isSwitch);
                break;
        }
    }
    public override IList<string> ListNotificationInterests()
    {
        // Only these three names reach HandleNotification.
        List<string> lstrNames = new List<string>();
        lstrNames.Add("show_camera");
        lstrNames.Add("loading_camera");
        lstrNames.Add("switch_camWndBtn");
        return lstrNames;
    }
    public override void OnRegister()
    {
    }
    public override void OnRemove()
    {
    }
}
