/*
 * A PureMVC mediator that registers interest in a single notification and sets its view
 * component's active state from that notification's body, so the view component must be a
 * GameObject.
 */
using System.Collections.Generic;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

/// <summary>
/// Shows or hides the user settings panel (the settings' fourth tab) on show_userSetting.
/// </summary>
public class PanelUserSettingMediator : Mediator
{
    public new const string NAME = "PanelUserSettingMediator";

    public PanelUserSettingMediator(System.Object viewComponent) : base(NAME, viewComponent)
    {
    }

    public override void HandleNotification(INotification notification)
    {
        // The body must be a boxed bool; any other body makes the cast throw InvalidCastException,
        // and the view component cast fails the same way if it is not a GameObject.
        if (notification.Name == "show_userSetting")
        {
            ((GameObject)ViewComponent).SetActive((bool)notification.Body);
        }
    }

    public override IList<string> ListNotificationInterests()
    {
        var list = new List<string>();
        list.Add("show_userSetting");
        return list;
    }
}
