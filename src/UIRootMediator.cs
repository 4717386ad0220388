/*
 * Registers the UI root GameObject under the name UIRootMediator, which PanelWindowView uses to
 * find the parent for its context menu. OnClickPlay sends play, and reset_canvas is the only
 * notification handled.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using OfflineModel.Shared;
using AC.Behaviour;
using System.Collections.Generic;
using OPS.Obfuscator.Attribute;
using CdMsg;
using CdMsg.DataProxy;
using CdMsg.Msg;
using PureMVC.Patterns;
using UnityEngine.Events;


///uiroot 节点用于各个ui节点的层级管理
public class UIRootMediator : PureMVC.Patterns.Mediator
{
    public const string NAME = "UIRootMediator";

    private UIRootView View;

    public UIRootMediator(object viewComponent) : base(NAME, viewComponent)
    {
        if (this.ViewComponent != null)
        {
            // View stays null when the mediator is created without a view component.
            this.View = (this.ViewComponent as GameObject).GetComponent<UIRootView>();
        }

        Debug.Log("panel mediator");
    }

    public void OnClickPlay()
    {
        Debug.Log("start game");
        this.SendNotification("play");
    }

    /// <summary>
    /// 列出需要关注的<see cref="INotification"/> 名称
    /// </summary>
    public override IList<string> ListNotificationInterests()
    {
        var result = new List<string>();
        result.Add("reset_canvas");
        return result;
    }

    /// <summary>
    /// 处理订阅的通知内容<br>检查感兴趣的消息内容并进行处理</br> 
    /// </summary>
    public override void HandleNotification(PureMVC.Interfaces.INotification notification)
    {
        if (notification.Name == "reset_canvas")
        {
            // The body must be a boxed float, or the cast throws InvalidCastException.
            float scale = (float)notification.Body;
        }
    }

    public override void OnRegister()
    {
    }

    public override void OnRemove()
    {
    }
}
