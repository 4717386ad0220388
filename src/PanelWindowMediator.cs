/*
 * Drives the shared window layer: the full-screen mask with its loading, slider and dismissable
 * empty overlays, the context menu, the new-feature popup and the toast container. The mask's
 * parts are reached by child position under its first child, so the prefab's hierarchy order is
 * part of the contract. Two flags coordinate the overlays. isLoading keeps mask_window from
 * showing or hiding the mask while a loading slider is up. isShowEmpty keeps mask_window,
 * mask_windowLoading and mask_windowLoadingslider from toggling the mask root while the empty
 * overlay waits to be dismissed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PanelWindowMediator : PureMVC.Patterns.Mediator {
    public const string NAME = "PanelWindowMediator";

    private PanelWindowView View;
    /// <summary>
    /// Set by mask_windowLoadingslider and mask_windowLoadingvalue; while it is true, mask_window
    /// cannot show or hide the mask root.
    /// </summary>
    private bool isLoading;

    /// <summary>
    /// 是否显示遮罩图层
    /// </summary>
    private bool isShowEmpty;

    public PanelWindowMediator(object viewComponent) : base(NAME, viewComponent) {
        if (this.ViewComponent != null) {
            this.View = (this.ViewComponent as GameObject).GetComponent<PanelWindowView>();
        }

        Debug.Log("panel mediator");

        // Tints the panel's own Image with a fixed dark colour; this literal always parses, so the
        // branch runs.
        if (ColorUtility.TryParseHtmlString("#151718", out Color titleColor))
        {
            View.GetComponent<Image>().color = titleColor;
        }
    }

    /// <summary>
    /// 列出需要关注的<see cref="INotification"/> 名称
    /// </summary>
    public override IList<string> ListNotificationInterests()
    {
        var result = new List<string>();
        result.Add("show_window");
        result.Add("mask_window");
        result.Add("mask_windowLoading");
        result.Add("mask_windowLoadingslider");
        result.Add("mask_windowLoadingvalue");
        result.Add("show_mask_windowEmpty");
        result.Add("contextMenu_window");
        result.Add("contextMenu_items");
        result.Add("contextMenu_addOption");
        result.Add("contextMenu_clearOption");
        result.Add("contextMenu_pasteFailed");
        result.Add("show_add_toast");
        result.Add("SHOW_NEW_FEATURE");
        result.Add("mask_windowslider");
        return result;
    }

    /// <summary>
    /// 处理订阅的通知内容<br>检查感兴趣的消息内容并进行处理</br> 
    /// </summary>
    public override void HandleNotification(PureMVC.Interfaces.INotification notification) {
        if (notification.Name == "show_window") {
            this.View.gameObject.SetActive((bool)notification.Body);
        }
        else if (notification.Name == "mask_window") {
            if (!isLoading && !isShowEmpty)
            {
                View.mask.SetActive((bool)notification.Body);
            }
            // Child 3 of the mask content follows the body even when the flags keep the mask root
            // from changing.
            View.mask.transform.GetChild(0).GetChild(3).gameObject.SetActive((bool)notification.Body);
        }
        else if (notification.Name == "mask_windowslider")
        {
            bool isActivate = (bool)notification.Body;
            View.mask.SetActive(isActivate);
            View.mask.transform.GetChild(0).GetChild(3).gameObject.SetActive(isActivate);
            View.mask.transform.GetChild(0).GetChild(5).gameObject.SetActive(isActivate);
        }
        else if (notification.Name == "mask_windowLoading") {
            bool isActivate = (bool)notification.Body;
            if (!isShowEmpty)
            {
                View.mask.SetActive(isActivate);
            }
            View.mask.transform.GetChild(0).GetChild(1).gameObject.SetActive(isActivate);
            // Child 1 follows the body and child 3 is hidden, so this loading state replaces
            // whatever mask_window showed at child 3.
            View.mask.transform.GetChild(0).GetChild(3).gameObject.SetActive(false);
        }
        else if (notification.Name == "mask_windowLoadingslider") {
            bool isActivate = (bool)notification.Body;
            if (!isShowEmpty)
            {
                View.mask.SetActive(isActivate);
            }
            View.mask.transform.GetChild(0).GetChild(2).gameObject.SetActive(isActivate);
            // The slider label is reset to its loading text each time the slider is shown or
            // hidden.
            View.mask.transform.GetChild(0).GetChild(2).GetChild(1).GetComponent<Text>().text = "加载中... ";
            this.View.mask.transform.GetChild(0).GetChild(3).gameObject.SetActive(false);
            // Lowering the flag when the slider hides lets mask_window control the mask again.
            isLoading = isActivate;
        }
        else if (notification.Name == "mask_windowLoadingvalue") {
            // Only raises the flag; a later mask_windowLoadingslider with false is what lowers it.
            isLoading = true;
        }
        else if(notification.Name == "show_mask_windowEmpty")
        {
            isShowEmpty = true;
            View.mask.SetActive(true);
            GameObject emptyBtn = View.mask.transform.GetChild(0).GetChild(4).gameObject;
            emptyBtn.SetActive(true);
            // Clicking child 4 clears isShowEmpty, hides the button and sends
            // close_mask_windowEmpty, which PanelTopMenuMediator answers by hiding the camera tip.
            emptyBtn.GetComponent<Button>().onClick.AddListener(()=> {
                isShowEmpty = false;
                emptyBtn.SetActive(false);
                PureMVC.Patterns.Facade.Instance.SendNotification("close_mask_windowEmpty");
            });
        }

        else if (notification.Name == "contextMenu_items") {
            this.View.UpdateContextMenu((string[])notification.Body);
        }
        else if (notification.Name == "contextMenu_addOption") {
            this.View.AddOption2ContextMenu((string)notification.Body);
        }
        else if (notification.Name == "contextMenu_clearOption") {
            this.View.CloseOption();
        }
        else if (notification.Name == "contextMenu_window") {
            // The Vector2 body widens to the view's Vector3 parameter, with z set to 0.
            this.View.UpdateContextMenuPosition((Vector2)notification.Body);
        }

        else if (notification.Name == "contextMenu_pasteFailed") {
            Debug.Log("粘贴失败");
            this.View.PasteFailMessage();
        }

        else if(notification.Name == "SHOW_NEW_FEATURE") {
            View.newFeature.SetActive(true);
            // The close handler sits on the popup's second child (index 1).
            EventListener.Get(View.newFeature.transform.GetChild(1).gameObject).onLeftClick = (PointerEventData e) =>
            {
                View.newFeature.SetActive(false);
            };       
        }
        else if(notification.Name == "show_add_toast")
        {
            ( notification.Body as Transform).SetParent(View.panelToast.transform.Find("root"));
        }
    }


    public override void OnRegister() {
    }

    public override void OnRemove() {            
    }
}
