/*
 * Owns the right-click context menu and the paste-failed message box. The three menu methods share
 * one lazily made instance. The first call clones panelConMenuDisplay under the GameObject of the
 * mediator registered as UIRootMediator and takes the Panel_contextMenu from the clone's second
 * child. Later calls reuse that instance, so setting options, adding items and moving the menu all
 * act on the same menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelWindowView : MonoBehaviour
{
    public GameObject mask;
    public GameObject panelConMenuDisplay;
    public GameObject newFeature;
    private Panel_contextMenu panelConMenu;

    public GameObject panelToast;

    /// <summary>
    /// Looked up from the facade on first use, then cached.
    /// </summary>
    GameObject uiroot;

    public void UpdateContextMenu(string[] items)
    {
        if (panelConMenu == null)
        {
            if (uiroot == null)
            {
                uiroot = PureMVC.Patterns.Facade.Instance.RetrieveMediator("UIRootMediator").ViewComponent as GameObject;
            }
            GameObject display = Object.Instantiate(panelConMenuDisplay, uiroot.transform);
            // Panel_contextMenu is on child index 1 of the prefab clone, not on its root.
            this.panelConMenu = display.transform.GetChild(1).GetComponent<Panel_contextMenu>();
        }

        this.panelConMenu.UpdateOptions(items);
    }

    public void AddOption2ContextMenu(string item)
    {
        if (panelConMenu == null)
        {
            if (uiroot == null)
            {
                uiroot = PureMVC.Patterns.Facade.Instance.RetrieveMediator("UIRootMediator").ViewComponent as GameObject;
            }
            GameObject display = Object.Instantiate(panelConMenuDisplay, uiroot.transform);
            this.panelConMenu = display.transform.GetChild(1).GetComponent<Panel_contextMenu>();
        }

        this.panelConMenu.AddOption(item);
    }

    public void CloseOption()
    {
        // Does nothing when no menu has been created yet.
        panelConMenu?.DestroyMenu();
    }

    public void UpdateContextMenuPosition(Vector3 position)
    {
        if (panelConMenu == null)
        {
            if (uiroot == null)
            {
                uiroot = PureMVC.Patterns.Facade.Instance.RetrieveMediator("UIRootMediator").ViewComponent as GameObject;
            }
            GameObject display = Object.Instantiate(panelConMenuDisplay, uiroot.transform);
            this.panelConMenu = display.transform.GetChild(1).GetComponent<Panel_contextMenu>();
        }

        this.panelConMenu.UpdatePosition(position);
    }

    public void PasteFailMessage()
    {
        // Shows a single-button box whose button closes it.
        messageBox_manager.getOneButton("粘贴失败！2D角色和3D角色无法相互复制粘贴位置哦", "知道啦", messageBox_manager.Close, "提示");
    }
}
