/*
 * Runs the editor for one gift's trigger setting, which holds an expression and an action for a
 * role. A "show_giftRele" id selects the GiftReleConfig from the current live config, and
 * RefreshPanel draws the two chips for it. The select buttons open the expression or action picker
 * and hand it the same releSetting. When a pick changes the setting, the picker calls
 * OnSelChanged, and the chip is redrawn through SetExpMedia or SetActionMedia. Each chip also gets
 * a hover mask whose delete action clears its half of the setting and saves.
 */
using AppMain;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PanelGiftReleMediator : Mediator{
    public const string NAME = "PanelGiftReleMediator";
    public static bool switchable = true;
    PanelGiftReleView View;
    PlayerDataProxy playerData;
    /// <summary>
    /// The setting currently being edited. The pickers, the chips and the delete actions all read
    /// or write this one object.
    /// </summary>
    GiftReleConfig releSetting;
    public PanelGiftReleMediator(object viewComponent) : base("PanelGiftReleMediator", viewComponent)
    {
        View = ((GameObject)ViewComponent).GetComponent<PanelGiftReleView>();
        playerData = (Facade.RetrieveProxy(PlayerDataProxy.NAME) as PlayerDataProxy);
        View.btnExit.onClick.AddListener(OnExit);
        View.btnSelExp.onClick.AddListener(OnSelExp);
        View.btnSelAction.onClick.AddListener(OnSelAction);
        // Left-clicking a chip reopens the matching picker, just as the select buttons do.
        EventListener.Get(View.tgObjExp).onLeftClick = delegate
        {
            OnSelExp();
        };
        EventListener.Get(View.tgObjAction).onLeftClick = delegate
        {
            OnSelAction();
        };
        // These delegates read the field when they run, so they redraw whichever setting was shown
        // last.
        View.panelExp.OnSelChanged = delegate
        {
            SetExpMedia(releSetting.expType, releSetting.expId);
        };
        View.panelAction.OnSelChanged = delegate
        {
            SetActionMedia(releSetting.actionType, releSetting.actionId);
        };
    }

    public override void HandleNotification(INotification notification)
    {
        if (notification.Name == "show_giftRele")
        {
            // Body must be a boxed int. -1 hides the panel, and any other id shows it.
            var giftItemId = (int)notification.Body;
            View.gameObject.SetActive(giftItemId != -1);
            var liveGiftConfig = LiveConfigData.data.GetCurLiveConfig();
            // If no trigger config matches the id, releSetting and the chips keep what the
            // previous gift showed.
            if (liveGiftConfig != null)
            {
                var foundSetting = liveGiftConfig.FindReleConfig(giftItemId);
                if (foundSetting != null)
                {
                    releSetting = foundSetting;
                    RefreshPanel();
                }
            }
            // The picker area is closed each time a new id arrives.
            View.panelMedia.SetActive(false);
        }
    }

    public override IList<string> ListNotificationInterests()
    {
        return new List<string>
        {
            "show_giftRele"
        };
    }

    public override void OnRegister()
    {
    }

    public override void OnRemove()
    {
    }

    void OnExit()
    {
        View.gameObject.SetActive(false);
    }


    /// <summary>
    /// Draws the gift name and both chips. A chip is visible only when the setting's role is the
    /// scene's current role and its id is non-empty; then its icon and name are filled in. Each
    /// call also attaches a new hover mask to each chip.
    /// </summary>
    void RefreshPanel()
    {
        View.textGiftName.text = releSetting.name;
        //由于结果界面和表情界面不长在一起，所以要在隐藏界面的时候分开控制
        bool isCurRole = releSetting.roleId == SceneData.data.cache.roleIndex;
        bool tgObjExpVisibility = isCurRole && !string.IsNullOrEmpty(releSetting.expId);
        bool tgObjactionVisibility = isCurRole && !string.IsNullOrEmpty(releSetting.actionId);
        View.tgObjExp.SetActive(tgObjExpVisibility);
        View.tgObjAction.SetActive(tgObjactionVisibility);
        if (tgObjExpVisibility)
        {
            SetExpMedia(releSetting.expType, releSetting.expId);
        }
        if (tgObjactionVisibility)
        {
            SetActionMedia(releSetting.actionType, releSetting.actionId);
        }
        InitTgObjHoverMask(View.tgObjExp, new HoverAction
        {
            action = delegate
            {
                // Clears the expression half of the setting, hides its chip, saves, and unchecks
                // the picker's selected toggle.
                releSetting.expId = null;
                releSetting.expType = null;
                View.tgObjExp.SetActive(false);
                LiveConfigData.SaveDataAndSync();
                View.panelExp.DeleSelConfig();
            },
            type = ActionType.Delete
        });
        InitTgObjHoverMask(View.tgObjAction, new HoverAction
        {
            action = delegate
            {
                // The same steps as the expression delete, applied to the action half.
                releSetting.actionId = null;
                releSetting.actionType = null;
                View.tgObjAction.SetActive(false);
                LiveConfigData.SaveDataAndSync();
                View.panelAction.DeleSelConfig();
            },
            type = ActionType.Delete
        });
    }

    /// <summary>
    /// Chooses the lookup by comparing mediaType with HotKeyType names. Plain expressions come from
    /// ExpressionData, hand-drawn ones from a custom role and Live2D ones from a Live2D role. If
    /// any lookup fails, the chip keeps its old icon and text.
    /// </summary>
    void SetExpMedia(string mediaType, string mediaId)
    {
        if (mediaType == HotKeyType.Expression.ToString())
        {
            var expression = ExpressionData.data.exps.Find(f => f.id == mediaId);
            if (expression != null)
            {
                var icon = LoadUtils.loadTexture(expression.icon, true);
                var text = expression.name;
                SetTgObjValue(View.tgObjExp, icon, text);
            }
        }
        else if (mediaType == HotKeyType.ShouhuiExp.ToString())
        {
            var roleId = releSetting.roleId;
            CustomRole customRole = null;
            // tabIndex 1 looks roleId up among CustomRoleData roles; tabIndex 0 treats roleId as a
            // default role's download id. Any other value leaves customRole null and draws
            // nothing.
            if (releSetting.tabIndex == 1)
            {
                //自己
                customRole = CustomRoleData.data.FindRole(roleId);
            }
            else if (releSetting.tabIndex == 0)
            {
                //默认角色
                int roleIndex;
                // Example: roleId "12" parses to 12 and matches the default role whose downloadId
                // is 12. A roleId that is not a number skips the lookup.
                if (int.TryParse(roleId, out roleIndex))
                {
                    var defaultRole = DefaultDownloadRoleSetData.data.roles.Find(r => r.downloadId.Equals(roleIndex));
                    // Only default roles of type Custom lead to a bundled custom role.
                    if (defaultRole != null && defaultRole.roleType == RoleType.Custom)
                    {
                        //优先ext，再是name
                        bool foundRole = BundleCustomRoleSetData.data.FindRole(defaultRole.ext, out customRole);
                        if (!foundRole)
                        {
                            BundleCustomRoleSetData.data.FindRoleByName(defaultRole.name, out customRole);
                        }
                    }
                }
            }
          
            if (customRole != null)
            {
                var expression = customRole.shouhuiExps.Find(f => f.id == mediaId);
                if (expression != null)
                {
                    // When the role has no icon for this expression, the role's own icon is used.
                    if (!customRole.LoadIcon(expression, out Texture2D icon))
                    {
                        icon = LoadUtils.loadTexture(customRole.icon, true);
                    }
                    var text = expression.name;
                    SetTgObjValue(View.tgObjExp, icon, text);
                }
            }
        }
        else if (mediaType == HotKeyType.L2dSpecialExp.ToString())
        {
            var expRole = Live2DRoleData.data.roles.Find(f => f.id == releSetting.roleId);
            if (expRole != null
                && expRole.specialPosesSet != null
                && expRole.specialPosesSet.Count > 0)
            {
                int expId;
                // Live2D expression ids are stored as strings but matched as ints, so an id that
                // is not a number finds nothing.
                if (int.TryParse(mediaId, out expId))
                {
                    var expression = expRole.specialPosesSet.Find(f => f.id == expId);
                    if (expression != null)
                    {
                        if (!expRole.GetIcon(expression, out Texture2D icon))
                        {
                            icon = LoadUtils.loadTexture(expRole.icon, true);
                        }
                        var text = expression.name;
                        SetTgObjValue(View.tgObjExp, icon, text);
                    }
                }
            }
        }
        View.tgObjExp.SetActive(mediaId != "");
    }

    /// <summary>
    /// Mirrors SetExpMedia for actions. A 3D action id indexes ActionManager's clip tables, and a
    /// Live2D action id is matched in the role's special actions.
    /// </summary>
    void SetActionMedia(string mediaType, string mediaId)
    {
        if (mediaType == HotKeyType.Action.ToString())
        {
            int actionId;
            // Example: mediaId "3" with more than 3 clips uses clips3dIcon[3], and its display
            // name is clipTransName keyed by that icon's name.
            if (int.TryParse(mediaId, out actionId) && actionId < ActionManager.clips3d.Count)
            {
                var icon = ActionManager.clips3dIcon[actionId];
                var text = ActionManager.clipTransName[icon.name];
                SetTgObjValue(View.tgObjAction, icon, text);
            }
        }
        else if (mediaType == HotKeyType.L2dAction.ToString())
        {
            // As with expressions, a missing Live2D role or an empty action set leaves the chip
            // unchanged.
            var actionRole = Live2DRoleData.data.roles.Find(f => f.id == releSetting.roleId);
            if (actionRole != null
                && actionRole.specialActionsSet != null
                && actionRole.specialActionsSet.Count > 0)
            {
                int actionId;
                if (int.TryParse(mediaId, out actionId))
                {
                    var action = actionRole.specialActionsSet.Find(f => f.id == actionId);
                    if (action != null)
                    {
                        if (!actionRole.GetIcon(action, out Texture2D icon))
                        {
                            icon = LoadUtils.loadTexture(actionRole.icon, true);
                        }
                        var text = action.name;
                        SetTgObjValue(View.tgObjAction, icon, text);
                    }
                }
            }

        }
        View.tgObjAction.SetActive(mediaId != "");
    }

    /// <summary>
    /// Puts the icon on the chip's "front" image and the name in its input field, then shows the
    /// chip. A null texture leaves the current sprite in place.
    /// </summary>
    void SetTgObjValue(GameObject tgObj, Texture2D tex, string text)
    {
        if (tex != null)
        {
            // The sprite covers the whole texture and its pivot is at the bottom-left corner.
            var sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0, 0));
            tgObj.transform.Find("front").GetComponent<Image>().sprite = sprite;
        }
        // The chip is still hidden at a gift's first choice, so its inactive children are searched too.
        tgObj.transform.GetComponentInChildren<InputField>(true).text = text;
        tgObj.SetActive(true);
    }

    /// <summary>
    /// Hangs a hidden hover mask with the given action under the chip. The mask is shown while the
    /// pointer is over the chip and hidden again when it leaves.
    /// </summary>
    void InitTgObjHoverMask(GameObject obj, HoverAction action)
    {
        var hoverMask = HoverMaskManager.GetHoverMask(HoverLayout.BotoomCenter, new HoverAction[] { action });
        hoverMask.transform.SetParent(obj.transform, false);

        var tgObjFront = obj.transform.Find("front");
        // The mask is moved to the "front" image's position and centre-anchored; its final size is
        // the fixed 50x50 set below.
        hoverMask.transform.position = tgObjFront.position;
        hoverMask.GetComponent<RectTransform>().sizeDelta = tgObjFront.GetComponent<RectTransform>().sizeDelta;
        hoverMask.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
        hoverMask.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
        hoverMask.GetComponent<RectTransform>().sizeDelta = new Vector2(50, 50);
        hoverMask.SetActive(false);

        // These assignments replace any enter or exit handlers the chip's EventListener had
        // before.
        EventListener.Get(obj).onEnter = delegate
        {
            hoverMask.SetActive(true);
        };
        EventListener.Get(obj).onExit = delegate
        {
            hoverMask.SetActive(false);
        };
    }

    /// <summary>
    /// Opens the picker area with the expression list built for the current setting, and hides the
    /// action list.
    /// </summary>
    void OnSelExp()
    {
        View.panelMedia.SetActive(true);
        View.panelExp.InitPanel(releSetting);
        View.panelExp.gameObject.SetActive(true);
        View.panelAction.gameObject.SetActive(false);
    }

    /// <summary>
    /// The action counterpart of OnSelExp: it builds the action list and hides the expression list.
    /// </summary>
    void OnSelAction()
    {
        View.panelMedia.SetActive(true);
        View.panelAction.InitPanel(releSetting);
        View.panelAction.gameObject.SetActive(true);
        View.panelExp.gameObject.SetActive(false);
    }
}
