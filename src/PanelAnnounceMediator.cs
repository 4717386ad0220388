/*
 * Routes two announcement notifications to the PanelAnnounceView on the view GameObject:
 * "init_announce" starts loading and "show_announce" opens or closes the panel.
 */
using System.Collections.Generic;
using System.Net.Sockets;
using AppMain;
using PureMVC.Patterns;
using UnityEngine;

public class PanelAnnounceMediator : Mediator
{
    public new const string NAME = "PanelAnnounceMediator";
    PanelAnnounceView View;

    public PanelAnnounceMediator(object viewComponent) : base(NAME, viewComponent)
    {
        // A null view component leaves View null.
        if(ViewComponent != null)
        {
            View = ((GameObject)ViewComponent).GetComponent<PanelAnnounceView>();
        }
    }

    public override void HandleNotification(PureMVC.Interfaces.INotification notification)
    {
        switch (notification.Name)
        {
            case "init_announce":
                View.InitAnno();
                break;
            case "show_announce":
                // The body must be a bool; isUserClick true logs the entrance event instead of the
                // pop event.
                bool isShow = (bool)notification.Body;
                View.SetAnnounceShow(isShow, true);
                break;
        }
    }

    public override IList<string> ListNotificationInterests()
    {
        // Only the names listed here are delivered to HandleNotification.
        List<string> lstrNames = new List<string>();
        lstrNames.Add("init_announce");
        lstrNames.Add("show_announce");
        return lstrNames;
    }

    public override void OnRegister()
    {
    }
    public override void OnRemove()
    {
    }
}
