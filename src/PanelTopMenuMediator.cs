/*
 * Controls the top menu's four page tabs and the camera face-detection tip. Each toggle reports to
 * OnValueChanged, which lets other mediators veto the change through the static switchable flag
 * and then sends one show notification per page, true only for the chosen page. switch_topMenuTab
 * and set_topmenu select tabs from outside. Camera states from setFaceFullMessage and
 * RESET_AI_MESSAGE become tip indexes 0 to 2, are deduplicated, and are held back until
 * enable_ShowCameraTips arrives, after which they go straight to PanelTopMenuView.
 */
using System.Collections.Generic;

public class PanelTopMenuMediator : PureMVC.Patterns.Mediator {
    public const string NAME = "PanelTopMenuMediator";
    
    private PanelTopMenuView View;
    private PlayerDataProxy playerData;

    /// <summary>
    /// The order matches the toggles array: toggle 0 is Role, 1 Scene, 2 Live and 3 Setting.
    /// </summary>
    public enum PageIndex
    {
        Role,
        Scene,
        Live,
        Setting
    }
    private int curPageIndex;

    /// <summary>
    /// Static and reset to true before each switchable_topmenu_check, so any handler of that check
    /// can set it false to cancel the tab change.
    /// </summary>
    public static bool switchable = true;

    private bool isEnableShowTips = false;
    /// <summary>
    /// Last camera state seen (0 to 2), used to drop repeats; -1 means none has arrived yet.
    /// </summary>
    private int lastCameraTipsIndex = -1;
    /// <summary>
    /// Latest state received before tips were enabled; -1 means there is nothing to show once they
    /// are.
    /// </summary>
    private int cacheCameraTipsIndex = -1;
    public PanelTopMenuMediator(object viewComponent) : base(NAME, viewComponent) {
        View = (ViewComponent as UnityEngine.GameObject).GetComponent<PanelTopMenuView>();

        playerData = Facade.RetrieveProxy(PlayerDataProxy.NAME) as PlayerDataProxy;

        int index = 0;
        foreach (UnityEngine.UI.Toggle toggle in View.toggles) {
            // A per-iteration copy, so each listener reports its own toggle's position instead of
            // the final value of index.
            int _index = index;
            toggle.onValueChanged.AddListener((bool isOn) => {
                OnValueChanged(_index, isOn);
            });
            index++;
        }

    }

    /// <summary>
    /// Deselect events (b false) are ignored; the newly selected toggle's event does the work.
    /// </summary>
    private void OnValueChanged(int index, bool b) {
        if (b) {
            switchable = true;
            // PureMVC delivers this synchronously, so every listener has already run when
            // switchable is read below.
            SendNotification("switchable_topmenu_check");
            if (switchable)
            {
                // 打开场景界面log
                if (index == 1)
                {
                    BI.BILog.Instance().LogEvent_SHOW_SCENE_UPLOAD_BUTTON();
                }
                SendNotification("show_role", index == (int)PageIndex.Role && b);
                SendNotification("show_appscene", index == (int)PageIndex.Scene && b);
                SendNotification("show_live", index == (int)PageIndex.Live && b);
                SendNotification("show_settings", index == (int)PageIndex.Setting && b);
                curPageIndex = index;
            }
        }
    }

    /// <summary>
    /// 列出需要关注的<see cref="INotification"/> 名称
    /// </summary>
    public override IList<string> ListNotificationInterests() {
        var result = new List<string>();
        result.Add("switch_topMenuTab");
        result.Add("close_mask_windowEmpty");
        result.Add("enable_ShowCameraTips");
        result.Add("setFaceFullMessage");
		result.Add("RESET_AI_MESSAGE");
        result.Add("set_topmenu");        
        return result;
    }

    /// <summary>
    /// 处理订阅的通知内容<br>检查感兴趣的消息内容并进行处理</br> 
    /// </summary>
    public override void HandleNotification(PureMVC.Interfaces.INotification notification) {
        if (notification.Name == "switch_topMenuTab") {
            // The body is "page" or "page:subtab"; for example "1:2" selects the Scene page and
            // then sends switch_sceneTab with 2, and a part that is not a number parses as 0.
            string[] themeAndIndex = (notification.Body as string).Split(':');
            if (themeAndIndex.Length == 0) {
                return;
            }
            int pageIndex;
            int.TryParse(themeAndIndex[0], out pageIndex);
            View.toggles[pageIndex].isOn = true;
            // Called directly as well as through isOn, so the page notifications go out even when
            // that toggle was already on and its value did not change.
            this.OnValueChanged(pageIndex, true);

            if (themeAndIndex.Length > 1) {
                int index;
                int.TryParse(themeAndIndex[1], out index);
                switch (pageIndex) {
                    case 0:
                        SendNotification("switch_roleTab", index);
                        break;
                    case 1:
                        SendNotification("switch_sceneTab", index);
                        break;
                    case 2:
                        SendNotification("switch_liveTab", index);
                        break;
                    case 3:
                        SendNotification("switch_settingTab", index);
                        break;
                }
            }
        }
        else if (notification.Name == "setFaceFullMessage")
        {
            // true (face found) maps to 0 and false to 1, matching the order of PanelTopMenuView's
            // tip texts.
            int currentIndex = (bool)notification.Body == true ? 0 : 1;
            // A repeated state is dropped so the same tip is not raised again for each identical
            // report.
            if (lastCameraTipsIndex == currentIndex)
            {
                return;
            }
            lastCameraTipsIndex = currentIndex;
            if (isEnableShowTips)
            {
                View.ShowCameraTips(currentIndex);
            }
            else
            {
                cacheCameraTipsIndex = currentIndex;
            }
        }
        else if (notification.Name == "RESET_AI_MESSAGE")
        {
            // Index 2 is the camera-off-or-busy tip.
            int currentIndex = 2;
            if (lastCameraTipsIndex == currentIndex)
            {
                return;
            }
            lastCameraTipsIndex = currentIndex;
            if (isEnableShowTips)
            {
                View.ShowCameraTips(currentIndex);
            }
            else
            {
                cacheCameraTipsIndex = currentIndex;
            }
        }
        else if (notification.Name == "enable_ShowCameraTips")
        {
            if (!isEnableShowTips)
            {
                isEnableShowTips = true;
                // Only the latest cached state is shown; earlier ones were overwritten.
                if (cacheCameraTipsIndex >= 0)
                {
                    View.ShowCameraTips(cacheCameraTipsIndex);
                }                
            }
        }
        else if (notification.Name == "close_mask_windowEmpty")
        {
            // PanelWindowMediator sends this when the user dismisses the empty mask that
            // ShowCameraTips opened, so the tip closes along with it.
            View.HideCameraTips();
        }
        else if (notification.Name == "set_topmenu")
        {
            int index = (int)notification.Body;
            // Only sets the toggle; OnValueChanged runs through its listener if that toggle was
            // not already on.
            View.toggles[index].isOn = true;
        }
        
        
    }
}
