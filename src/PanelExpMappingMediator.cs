/*
 * Drives the expression-mapping panel from PureMVC notifications. The constructor expects a
 * GameObject that carries PanelExpMappingView. "show_ExpMapping" opens the panel when its body is
 * true and closes it when false. "hide_allPopupPanel" only closes it. Closing hides the panel
 * directly when the view is marked completed; otherwise it routes through the view's exit handler,
 * and only while the panel is active.
 */
using AppMain;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using System.Collections.Generic;
using UnityEngine;

public class PanelExpMappingMediator : Mediator
{
    public new const string NAME = "PanelExpMappingMediator";

    private PanelExpMappingView View;

    public PanelExpMappingMediator(object viewComponent) : base(NAME, viewComponent)
    {
        View = ((GameObject)ViewComponent).GetComponent<PanelExpMappingView>();
        // Starts as completed, so a close before any edit just hides the panel.
        View.completed = true;
    }

    public override void HandleNotification(INotification notification)
    {
        if (notification.Name == "show_ExpMapping")
        {
            // The body must be a bool, or the cast throws.
            if ((bool)notification.Body)
            {
                View.gameObject.SetActive(true);
                View.Init();
            }
            else
            {
                if (View.completed)
                {
                    View.gameObject.SetActive(false);
                }
                else
                {
                    if (View.gameObject.activeInHierarchy)
                    {
                        // Unfinished edits go through OnBtnExitClick instead of a plain hide; an
                        // inactive panel is left alone.
                        View.OnBtnExitClick(true, false);
                    }
                }
            }
        }
        else if(notification.Name == "hide_allPopupPanel")
        {
            if (View.completed)
            {
                View.gameObject.SetActive(false);
            }
            else
            {
                if (View.gameObject.activeInHierarchy)
                {
                    // Same path as the false case above, but with the second flag set.
                    View.OnBtnExitClick(true, true);
                }
            }
        }
    }

    public override IList<string> ListNotificationInterests()
    {
        var arrayList = new List<string>();
        arrayList.Add("show_ExpMapping");
        arrayList.Add("hide_allPopupPanel");
        return arrayList;
    }

    public override void OnRegister()
    {
    }

    public override void OnRemove()
    {
    }
}
