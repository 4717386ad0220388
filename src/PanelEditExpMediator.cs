/*
 * A PureMVC mediator that shows or hides the edit panel when it gets show_editexp notifications.
 * The constructor takes PanelEditExpView from the GameObject it is given and marks the view
 * completed. A hide request closes the panel directly only while the view is completed. Otherwise
 * it sends set_left with 5 and hands off to the view's OnExitClick.
 */
using System.Collections.Generic;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

public class PanelEditExpMediator : Mediator
{
    public new const string NAME = "PanelEditExpMediator";
    private PanelEditExpView View;
    
    public PanelEditExpMediator(object viewComponent) : base(NAME, viewComponent)
    {
        // The view component must be a GameObject carrying PanelEditExpView, or the cast or the
        // next line throws.
        View = ((GameObject) ViewComponent).GetComponent<PanelEditExpView>();
        View.completed = true;
    }
    public override void HandleNotification(PureMVC.Interfaces.INotification notification)
    {
        if (notification.Name == MessageList.show_editexp)
        {
            // Body must be a boxed bool. True shows the panel whatever the completed flag says.
            if ((bool)notification.Body)
            {
                View.gameObject.SetActive(true);
            }
            else
            {
                if (View.completed)
                {
                    View.gameObject.SetActive(false);
                }
                else
                {
                    Facade.Instance.SendNotification(MessageList.set_left, 5);
                    View.OnExitClick();
                }
              
            }
        }
    }
    public override IList<string> ListNotificationInterests()
    {
        List<string> interests = new List<string>();
        // Only show_editexp is routed to HandleNotification for this mediator.
        interests.Add(MessageList.show_editexp);
        return interests;
    }
    public override void OnRegister()
    {
    }
    public override void OnRemove(){
    }
}
