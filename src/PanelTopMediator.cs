/*
 * Mediates a top-bar panel for PureMVC: its minimize button passes the current window handle to
 * WindowsTools.ShowWindow, and its close button quits the application. It listens for no
 * notifications and does nothing on register or removal.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using System.Collections.Generic;
using UnityEngine;

public class PanelTopMediator : Mediator
{
    public new const string NAME = "PanelTopMediator";
    private PanelTopView View;

    public PanelTopMediator(object viewComponent) : base(NAME, viewComponent)
    {
        // The view component must be a GameObject carrying PanelTopView, or the cast or listener
        // wiring fails.
        View = ((GameObject)ViewComponent).GetComponent<PanelTopView>();
        View.btnMinisize.onClick.AddListener(onMiniSize);
        View.btnClose.onClick.AddListener(onClose);
    }

    void onMiniSize()
    {
        WindowsTools.ShowWindow(WindowsTools.ThisWnd, 2);
    }

    void onClose()
    {
        Application.Quit();
    }

    public override void HandleNotification(INotification notification)
    {
        switch (notification.Name)
        {
        }
    }

    public override IList<string> ListNotificationInterests()
    {
        return new List<string>
        {
        };
    }


    public override void OnRegister()
    {

    }
    public override void OnRemove()
    {

    }
}
