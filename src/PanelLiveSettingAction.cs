/*
 * Builds the action picker for a gift trigger setting from the scene's current role. VRM, FbxOrGlb
 * and Null roles get ActionManager's 3D clips; Live2D roles get the role's special actions; a
 * placeholder shows when neither gives a toggle. A left click writes the action id and type into
 * the shared GiftReleConfig, saves, raises OnSelChanged for the owning mediator, and sends a
 * PlayMedia FunCall. InitPanel must run before any click, since the handlers use the stored
 * setting.
 */
using AppMain;
using CdMsg;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PanelLiveSettingAction : MonoBehaviour
{
    public Transform content;

    public ToggleGroup toggleGroup;

    public ScrollRect scrollView;

    public GameObject noneGameObject;

    /// <summary>
    /// Raised after a click has written to releSetting; PanelGiftReleMediator redraws its action
    /// chip from it.
    /// </summary>
    public Action OnSelChanged;

    GiftReleConfig releSetting;

    /// <summary>
    /// Every toggle made by CreateToggle, kept so ClearAll can destroy them and DeleSelConfig can
    /// uncheck them.
    /// </summary>
    List<GameObject> actionTgs = new List<GameObject>();

    public void InitPanel(GiftReleConfig releSetting)
    {
        this.releSetting = releSetting;
        ClearAll();
        // The list follows the role in the scene cache, not the role stored in the setting.
        RoleType roleType = (RoleType)SceneData.data.cache.roleType;
        string roleIndex = SceneData.data.cache.roleIndex;
        InitDefaultAction(roleType, roleIndex);
        InitLive2dAction(roleType, roleIndex);
        // The placeholder is shown only when neither builder added a toggle.
        if (actionTgs.Count() == 0)
        {
            noneGameObject.SetActive(true);
        }
        else
        {
            noneGameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Unchecks whichever toggle is on. Setting isOn does not raise onLeftClick, so releSetting is
    /// not changed here.
    /// </summary>
    public void DeleSelConfig()
    {
        foreach (var actionTg in actionTgs)
        {
            var tgToggle = actionTg.GetComponent<Toggle>();
            if (tgToggle.isOn)
            {
                tgToggle.isOn = false;
            }
        }
    }

    void ClearAll()
    {
        if (actionTgs.Count > 0)
        {
            for (int i = 0; i < actionTgs.Count; i++)
            {
                // DestroyImmediate takes the old toggles out of the content at once, before the
                // new ones are added in the same frame.
                UnityEngine.Object.DestroyImmediate(actionTgs[i]);
            }
            actionTgs.Clear();
        }
    }

    public void InitDefaultAction(RoleType roleType, string roleId)
    {
        if (roleType == RoleType.VRM || roleType == RoleType.FbxOrGlb || roleType == RoleType.Null)
        {
            // The loop starts at 1, so clip 0 never gets a toggle.
            for (var index = 1; index < ActionManager.clips3d.Count; ++index)
            {
                // A per-iteration copy, because the loop variable of a C# for loop is shared by
                // every closure made in the loop.
                int i = index;
                var clip = ActionManager.clips3dIcon[index];
                var name = ActionManager.clipTransName[clip.name];
                var tg = CreateToggle(name, ActionManager.clips3dIcon[index]);
                EventListener.Get(tg).onLeftClick = delegate
                {
                    releSetting.SetValue(i.ToString(), HotKeyType.Action.ToString(), false);
                    LiveConfigData.SaveDataAndSync();
                    OnSelChanged?.Invoke();
                    // PlayMedia is sent only if releSetting has an action id after SetValue.
                    if (!string.IsNullOrEmpty(releSetting.actionId))
                    {
                        ProcessSender.Instance.DoProcessCall(new FunCall
                        {
                            Namespace = "AppMain",
                            className = "GiftReleHandler",
                            MethodName = "PlayMedia",
                            parameters = new FunParam[]
                            {
                                new FunParam { StringValue = releSetting.actionId },
                                new FunParam { StringValue = releSetting.actionType },
                                new FunParam { BoolValue = true.ToString() }
                            }
                        });
                    }
                };
                // Pre-selects the toggle whose role, type and id match the setting. Setting isOn
                // here does not trigger the click handler, so nothing is saved.
                if (releSetting.roleId == roleId 
                    && releSetting.actionType == HotKeyType.Action.ToString()
                    && releSetting.actionId == i.ToString())
                {
                    tg.GetComponent<Toggle>().isOn = true;
                }
            }
        }
    }

    public void InitLive2dAction(RoleType roleType, string roleId)
    {
        if (roleType != RoleType.Live2D)
        {
            return;
        }
        var actionRole = Live2DRoleData.data.roles.Find(f => f.id == roleId);
        // A missing Live2D role or an empty action set adds no toggles.
        if (actionRole == null || actionRole.specialActionsSet == null || actionRole.specialActionsSet.Count == 0)
        {
            return;
        }
        for (int i = 0; i < actionRole.specialActionsSet.Count; i++)
        {
            var action = actionRole.specialActionsSet[i];
            // The role's icon replaces a missing per-action icon.
            if (!actionRole.GetIcon(action, out Texture2D icon)) {
                icon = LoadUtils.loadTexture(actionRole.icon, true);
            }
            var tg = CreateToggle(action.name, icon);
            EventListener.Get(tg).onLeftClick = delegate
            {
                releSetting.SetValue(action.id.ToString(), HotKeyType.L2dAction.ToString(), false);
                LiveConfigData.SaveDataAndSync();
                OnSelChanged?.Invoke();
                if (!string.IsNullOrEmpty(releSetting.actionId))
                {
                    ProcessSender.Instance.DoProcessCall(new FunCall
                    {
                        Namespace = "AppMain",
                        className = "GiftReleHandler",
                        MethodName = "PlayMedia",
                        parameters = new FunParam[]
                        {
                            new FunParam { StringValue = releSetting.actionId },
                            new FunParam { StringValue = releSetting.actionType },
                            new FunParam { BoolValue = true.ToString() }
                        }
                    });
                }
            };
            if (releSetting.roleId == roleId
                    && releSetting.actionType == HotKeyType.L2dAction.ToString()
                    && releSetting.actionId == action.id.ToString())
            {
                tg.GetComponent<Toggle>().isOn = true;
            }
        }
    }


    /// <summary>
    /// Instantiates a toggle under content and joins it to toggleGroup, so at most one toggle is
    /// on. It turns the name field into a read-only label and sets the icon.
    /// </summary>
    GameObject CreateToggle(string name, Texture2D icon)
    {
        var tg = UILoadManager.get("SubPrefab/CustomToggle_HotKey");
        tg.transform.SetParent(content, false);
        tg.GetComponent<Toggle>().isOn = false;
        tg.GetComponent<Toggle>().group = toggleGroup;
        // Turns off the prefab's RoleTypeToggleExp component and the input field's background
        // image, and blocks editing so the name is display-only.
        tg.GetComponent<RoleTypeToggleExp>().enabled = false;
        tg.transform.Find("InputField").GetComponent<Image>().enabled = false;
        // Passes the scroll view to PropogateDrag on the toggle.
        tg.GetComponent<PropogateDrag>().scrollView = scrollView;
        tg.GetComponentInChildren<InputField>().text = name;
        tg.GetComponentInChildren<InputField>().enabled = false;
        var iconImg = tg.transform.Find("front").GetComponent<RectTransform>();
        if (icon)
        {
            Sprite newSprite = Sprite.Create(icon, new Rect(0, 0, icon.width, icon.height), new Vector2(0, 0));
            iconImg.GetComponent<Image>().sprite = newSprite;
        }
        // GetComponentInChildren checks tg itself before its children, so the first Image found is
        // made fully transparent.
        tg.GetComponentInChildren<Image>().color = Color.clear;

        actionTgs.Add(tg);

        return tg;
    }
}
