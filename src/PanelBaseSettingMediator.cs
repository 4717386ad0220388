/*
 * Relays two PureMVC notifications to the base settings panel: one shows or hides its GameObject,
 * the other applies a frame-rate dropdown index. The constructor caches the PanelBaseSettingView
 * from the passed GameObject, so View stays null when no object is given.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PureMVC.Patterns;
using PureMVC.Interfaces;

public class PanelBaseSettingMediator : Mediator
{
    public new const string NAME = "PanelBaseSettingMediator";

    private PanelBaseSettingView View;

    public PanelBaseSettingMediator(System.Object viewComponent) : base(NAME, viewComponent)
    {
        if (ViewComponent != null)
            View = ((GameObject)ViewComponent).GetComponent<PanelBaseSettingView>();
    }

    public override void HandleNotification(INotification notification)
    {
        if(notification.Name == "show_baseSetting")
        {
            var value = (bool)notification.Body;
            View.gameObject.SetActive(value);
        }
        else if(notification.Name == "SET_FPS_SETTING")
        {
            int index = (int)notification.Body;
            View.OnFpsValueChanged(index);
            // OnFpsValueChanged runs first, so the setting and frame rate are applied.
            // SetValueWithoutNotify then moves the dropdown without firing onValueChanged, which
            // would otherwise call the same handler a second time.
            View.fps.SetValueWithoutNotify(index);
        }
    }

    public override IList<string> ListNotificationInterests()
    {
        var list = new List<string>();
        list.Add("show_baseSetting");
        list.Add("SET_FPS_SETTING");
        return list;
    }

    public override void OnRegister()
    {
    }

    public override void OnRemove()
    {
    }
}
