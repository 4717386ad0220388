/*
 * Shows or hides the talking-head selection panel when show_talkingheadSelect arrives, using the
 * PanelTalkingHeadSelectView found on the view GameObject; opening the panel also sends
 * show_hotkey with false.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PanelTalkingHeadSelectMediator : PureMVC.Patterns.Mediator {
    public const string NAME = "PanelTalkingHeadSelectMediator";

    private PanelTalkingHeadSelectView View;



    public PanelTalkingHeadSelectMediator(object viewComponent) : base(NAME, viewComponent) {
        View = (ViewComponent as GameObject).GetComponent<PanelTalkingHeadSelectView>();
    }

    /// <summary>
    /// 列出需要关注的<see cref="INotification"/> 名称
    /// </summary>
    public override IList<string> ListNotificationInterests()
    {
        var result = new List<string>();
        result.Add("show_talkingheadSelect");
        return result;
    }

    /// <summary>
    /// 处理订阅的通知内容<br>检查感兴趣的消息内容并进行处理</br> 
    /// </summary>
    public override void HandleNotification(PureMVC.Interfaces.INotification notification) {
        if (notification.Name == "show_talkingheadSelect")
        {
            // The body must be a boxed bool or the cast throws; false only hides the panel and
            // sends nothing else.
            var value = (bool)notification.Body;
            this.View.gameObject.SetActive(value);
            if (value)
            {
                PureMVC.Patterns.Facade.Instance.SendNotification("show_hotkey", false);
            }
        }
        
    }

    public override void OnRegister() {
    }

    public override void OnRemove() {
    }
}
