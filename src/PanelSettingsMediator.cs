/*
 * Sets up the settings window. The constructor caches PanelSettingsView, binds each tab toggle to
 * OnValueChanged with its own index, and registers mediators for four sub-panels found through
 * ViewObjBinder. Turning a toggle on sends one show notification per sub-panel, true only for the
 * chosen index, and logs a page-show event. Turning a toggle off does nothing. switch_settingTab
 * lets other code select a tab by index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PureMVC.Patterns;
using PureMVC.Interfaces;
using Live2D.Cubism.Framework.MouthMovement;

public class PanelSettingsMediator : Mediator
{
    public new const string NAME = "PanelSettingsMediator";

    private PanelSettingsView View;

    public PanelSettingsMediator(System.Object viewComponent) : base(NAME, viewComponent)
    {
        if (ViewComponent != null)
            View = ((GameObject)ViewComponent).GetComponent<PanelSettingsView>();

        // View is used without a null check, so the constructor needs a GameObject carrying
        // PanelSettingsView. This hides the fourth tab toggle, but its PanelUserSettingMediator is
        // still registered below.
        if (AppVar.IsNewPriveniaLive)
        {
            View.toggles[3].gameObject.SetActive(false);
        }

        int index = 0;
        foreach (var tg in View.toggles)
        {
            // A fresh copy for each iteration gives every lambda its own index. Capturing index
            // directly would leave all of them with the final count.
            int _index = index;
            tg.onValueChanged.AddListener((isOn)=> OnValueChanged(_index, isOn));
            index++;
        }

        var binder = View.GetComponent<ViewObjBinder>();
        var ffsobj = GameObjectUtility.Instance.FindBindViewObj(binder, "Panel_faceSetting", true);
        Facade.RegisterMediator(new PanelFaceSettingMediator(ffsobj));

        var obj = GameObjectUtility.Instance.FindBindViewObj(binder, "Panel_display_screenShot", false);
        Facade.RegisterMediator(new PanelScreenShotMediator(obj));

        var bsobj = GameObjectUtility.Instance.FindBindViewObj(binder, "Panel_baseSetting", false);
        Facade.RegisterMediator(new PanelBaseSettingMediator(bsobj));

        var usobj = GameObjectUtility.Instance.FindBindViewObj(binder, "Panel_userSetting", false);
        Facade.RegisterMediator(new PanelUserSettingMediator(usobj));

        
    }

    void OnValueChanged(int index, bool b)
    {
        if (!b) return;
        SendNotification("show_faceSetting", index == 0);
        SendNotification("show_screenShot", index == 1);
        SendNotification("show_baseSetting", index == 2);
        SendNotification("show_userSetting", index == 3);
        BI.BILog.Instance().LogEvent_APP_SECONDARY_PAGE_SHOW(3, index);
    }

    public override void HandleNotification(INotification notification)
    {
        if(notification.Name == "show_settings")
        {
            var value = (bool)notification.Body;
            View.gameObject.SetActive(value);
        }
        else if(notification.Name == "switch_settingTab")
        {
            int index = (int)notification.Body;
            // If the tab is already on, setting isOn again would not fire onValueChanged, so the
            // notifications are sent directly. Otherwise setting isOn fires the listener, which
            // sends them.
            if (View.toggles[index].isOn)
            {
                OnValueChanged(index, true);
            }
            else
            {
                View.toggles[index].isOn = true;
            }
        }
    }

    public override IList<string> ListNotificationInterests()
    {
        var list = new List<string>();
        list.Add("show_settings");
        list.Add("switch_settingTab");
        return list;
    }

    public override void OnRegister()
    {
    }

    public override void OnRemove()
    {
    }
}
