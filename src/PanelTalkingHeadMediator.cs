/*
 * Binds the talking-head panel to PureMVC notifications. The constructor finds
 * PanelTalkingHeadView on the view GameObject. HandleNotification casts each notification body to
 * the type its handler expects and forwards it to a matching view method for icon loads, resource
 * and role downloads, progress, deletion and restart prompts. It also answers the left menu's
 * switch check, refusing the switch while the view reports a resource download in progress.
 */
using OPS.Obfuscator.Attribute;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PanelTalkingHeadMediator : PureMVC.Patterns.Mediator {
    public const string NAME = "PanelTalkingHeadMediator";

    private PanelTalkingHeadView View;


    public PanelTalkingHeadMediator(object viewComponent) : base(NAME, viewComponent) {
        View = (ViewComponent as UnityEngine.GameObject).GetComponent<PanelTalkingHeadView>();

    }

    /// <summary>
    /// 列出需要关注的<see cref="INotification"/> 名称
    /// </summary>
    public override IList<string> ListNotificationInterests()
    {
        var result = new List<string>();
        result.Add("show_talkinghead");
        result.Add("UPDATE_TALKINGHEAD_ROLE_ICON");
        result.Add("DOWNLOAD_TALKINGHEAD_LIBS");
        result.Add("UPDATE_TALKINGHEAD_DOWNLOAD_RES");
        result.Add("DOWNLOAD_TALKINGHEAD_ROLES");
        result.Add("DOWNLOAD_SINGLE_TALKINGHEAD_ROLES");
        result.Add("DELETE_TALKINGHEAD_ROLE");
        result.Add("switchable_left_check");
        result.Add("NEED_RESTART_SOFTWARE");
        return result;
    }

    /// <summary>
    /// 处理订阅的通知内容<br>检查感兴趣的消息内容并进行处理</br> 
    /// </summary>
    public override void HandleNotification(PureMVC.Interfaces.INotification notification) {
        if (notification.Name == "show_talkinghead") {
            // The body must be a boxed bool; opening the panel also hides the hotkey panel and the
            // download-finished prompt.
            var value = (bool)notification.Body;
            this.View.gameObject.SetActive(value);
            if (value)
            {
                PureMVC.Patterns.Facade.Instance.SendNotification("show_hotkey", false);
                PureMVC.Patterns.Facade.Instance.SendNotification("SHOW_DOWNLOAD_TALKINGHEAD_FINISH", false);
            }
                
        }
        else if (notification.Name == "UPDATE_TALKINGHEAD_ROLE_ICON")
        {
            var item = notification.Body as TalkingHeadRequestRoleItem;
            // Both flags are true only for the item whose index is 0.
            View.UpdateHeadItemSuccess(item, item.index == 0, item.index == 0);
        }
        else if (notification.Name == "DOWNLOAD_TALKINGHEAD_LIBS")
        {
            View.UpdateDownloadRes((bool)notification.Body);
        }
        else if (notification.Name == "UPDATE_TALKINGHEAD_DOWNLOAD_RES")
        {
            View.UpdateProgress((float)notification.Body);
        }
        else if (notification.Name == "DOWNLOAD_TALKINGHEAD_ROLES")
        {
            View.UpdateDownloadRoles((bool)notification.Body);
        }
        else if (notification.Name == "DOWNLOAD_SINGLE_TALKINGHEAD_ROLES")
        {
            View.UpdateHeadItemFailed((int)notification.Body);
        }
        else if (notification.Name == "DELETE_TALKINGHEAD_ROLE")
        {
            View.DeleteRole((string)notification.Body);
        }
        else if (notification.Name == "switchable_left_check")
        {
            // Clearing the static switchable flag during this check is how a pending left-menu
            // switch is refused while resources download; set_left then selects the MORE entry.
            if (View.IsDownloadingRes)
            {
                PanelLeftMediator.switchable = false;
                this.SendNotification("set_left", (int)PanelLeftView.MenuItem.MORE);
            }
        }
        else if(notification.Name == "NEED_RESTART_SOFTWARE")
        {
            View.NeedUpdate();
        }
    }

    public override void OnRegister() {
    }

    public override void OnRemove() {
    }
}
