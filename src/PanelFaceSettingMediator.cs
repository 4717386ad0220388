using System.Collections.Generic;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

/// <summary>
/// Shows or hides the face-capture settings panel (the settings' first tab) on show_faceSetting.
/// </summary>
public class PanelFaceSettingMediator : Mediator
{
    public new const string NAME = "PanelFaceSettingMediator";

    public PanelFaceSettingMediator(System.Object viewComponent) : base(NAME, viewComponent)
    {
    }

    public override void HandleNotification(INotification notification)
    {
        if (notification.Name == "show_faceSetting")
        {
            ((GameObject)ViewComponent).SetActive((bool)notification.Body);
        }
    }

    public override IList<string> ListNotificationInterests()
    {
        var list = new List<string>();
        list.Add("show_faceSetting");
        return list;
    }
}
