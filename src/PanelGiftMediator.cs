/*
 * Builds and runs the live-gift settings panel: a platform dropdown, a room id field, one header
 * row of master toggles, and one row per gift in the current live config. The constructor finds
 * the drop and trigger sub-panels and registers a child mediator for each. It also wires the
 * buttons and leaves the room field, link button and refresh button disabled. The first
 * "show_gift" with true picks the live type, sets the dropdown and calls RefreshLiveConfig.
 * RefreshLiveConfig rebuilds the header and the gift rows from LiveConfigData. Each toggle writes
 * into the shared LiveGiftConfig objects and calls SaveDataAndSync. The settingObjs list links the
 * master toggles to the rows they enable or disable.
 */
using AppMain;
using BI;
using CdMsg;
using Gift;
using HttpLive;
using Login;
using Newtonsoft.Json.Linq;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PanelGiftMediator : Mediator
{
    /// <summary>
    /// Registration key passed to the base Mediator; `new` hides the inherited NAME constant.
    /// </summary>
    public new const string NAME = "PanelGiftMediator";
    PanelGiftView View;

    PlayerDataProxy playerData;

    /// <summary>
    /// Stays true until the first "show_gift" with true, so the live-type choice and the first list
    /// build run only on that first opening.
    /// </summary>
    bool firstIn = true;

    /// <summary>
    /// Rows made by CreateGiftSetting. SetDropInteractive and SetReleInteractive walk this list,
    /// and RemoveSettingObjsInPanel clears it together with the row objects.
    /// </summary>
    List<GiftSettingObj> settingObjs = new List<GiftSettingObj>();

    public PanelGiftMediator(object viewComponent) : base(NAME, viewComponent)
    {
        View = ((GameObject)(ViewComponent)).GetComponent<PanelGiftView>();
        var view = View.GetComponent<ViewObjBinder>();

        playerData = Facade.RetrieveProxy(PlayerDataProxy.NAME) as PlayerDataProxy;

        //礼物掉落
        var panel_giftDrop = GameObjectUtility.Instance.FindBindViewObj(view, "Panel_display_giftDrop", false);
        // Child mediator for the drop editor. The "show_giftDrop" notifications sent from this
        // class reach it.
        Facade.RegisterMediator(new PanelGiftDropMediator(panel_giftDrop));

        //礼物触发
        var panel_giftRele  = GameObjectUtility.Instance.FindBindViewObj(view, "Panel_display_giftRele", false);
        // Child mediator for the trigger editor. "show_giftRele" with -1 hides it; any other id
        // makes it look up that gift's trigger config.
        Facade.RegisterMediator(new PanelGiftReleMediator(panel_giftRele));

        //直播平台选择
        View.dpdLivePlat.onValueChanged.AddListener(OnSwitchLiveType);

        //直播房间设置
        View.inputLiveRoomId.text = LiveConfigData.data.curLiveId;

        //连接直播间
        View.btnLink.onClick.AddListener(LinkOnOffLive);

        //帮助提示
        View.btnHelp.onClick.AddListener(() =>
        {
            // The help button only flips the tips object between shown and hidden.
            bool flag = !View.btnTips.activeSelf;
            View.btnTips.SetActive(flag);
        });

        //刷新礼物列表
        View.btnRefreshGiftList.onClick.AddListener(OnRefreshGiftList);

        // These three controls start non-interactive, and this class never sets them back to
        // interactive.
        View.inputLiveRoomId.interactable = false;
        View.btnLink.interactable = false;
        View.btnRefreshGiftList.interactable = false;
    }

    public override void HandleNotification(INotification notification)
    {
        if (notification.Name == "show_gift")
        {
            // Body must be a boxed bool, or the cast throws.
            var flag = (bool)notification.Body;
            View.gameObject.SetActive(flag);

            if (flag)
            {
                // Each time the panel opens, both sub-editors get -1, which the trigger editor
                // treats as "hide".
                SendNotification("show_giftDrop", -1);
                SendNotification("show_giftRele", -1);
            }

            if (flag && firstIn)
            {
                // Example: with AppVar.IsFentaroLive the type becomes 0; otherwise with
                // IsNewPriveniaLive it becomes 1; otherwise the saved type is kept. The dropdown
                // index is used directly as the live type.
                var lastLiveType = LiveConfigData.data.curLiveType;
                var newLiveType = 0;
                if (AppVar.IsFentaroLive)
                {
                    newLiveType = 0;
                }
                else if(AppVar.IsNewPriveniaLive)
                {
                    newLiveType = 1;
                }
                else
                {
                    newLiveType = LiveConfigData.data.curLiveType;
                }

                // When this differs from the dropdown's current index, Unity fires onValueChanged.
                // That runs OnSwitchLiveType, which saves the type and refreshes the lists before
                // the RefreshLiveConfig call below.
                View.dpdLivePlat.value = newLiveType;
                // Saves only when the chosen type differs from the stored one.
                if (lastLiveType != newLiveType)
                {
                    LiveConfigData.data.curLiveType = newLiveType;
                    LiveConfigData.SaveDataAndSync();
                }

                //弹幕相关配置
                RefreshLiveConfig();

                firstIn = false;
            }
        }
    }

    public override IList<string> ListNotificationInterests()
    {
        return new List<string>()
        {
            "show_gift",
            "set_appscene"
        };
    }

    public override void OnRegister()
    {
    }

    public override void OnRemove()
    {
    }

    void OnSwitchLiveType(int index)
    {
        // The dropdown index is the live type. The room id is taken from the config stored for
        // that type; if there is no such config, the previous id is kept.
        LiveConfigData.data.curLiveType = index;
        LiveGiftConfig curLiveCfg = LiveConfigData.data.GetCurLiveConfig();
        if (curLiveCfg != null)
        {
            LiveConfigData.data.curLiveId = curLiveCfg.liveId;
        }
        LiveConfigData.SaveDataAndSync();

        RefreshLiveConfig();
    }

    /// <summary>
    /// Shows the current room id, then rebuilds the header row and the gift rows from the current
    /// LiveGiftConfig.
    /// </summary>
    void RefreshLiveConfig()
    {
        View.inputLiveRoomId.text = LiveConfigData.data.curLiveId;
        RefreshGiftSettingAll();
        RefreshGiftList();
    }

    void LinkOnOffLive()
    {
    }

    void RefreshGiftSettingAll()
    {
        // Removes the previous header first, so repeated refreshes leave a single header in the
        // list content.
        RemoveSettingAllInPanel();
        GameObject gameObject = UILoadManager.get("SubPrefab/GiftSettingAll");
        gameObject.transform.SetParent(View.transGiftListContent, false);
        // Keeps the header above the gift rows, which are appended after it.
        gameObject.transform.SetAsFirstSibling();
        GiftSettingAll component = gameObject.GetComponent<GiftSettingAll>();
        LiveGiftConfig curLiveCfg = LiveConfigData.data.GetCurLiveConfig();
        // Without a config for the current type, the header keeps its prefab toggle states and
        // gets no listeners.
        if (curLiveCfg != null)
        {
            // The states are set before the listeners are attached, so building the header neither
            // saves nor changes row interactivity.
            component.tgDrop.isOn = curLiveCfg.dropEnable;
            component.tgRele.isOn = curLiveCfg.releEnable;
            // On a change, the save handler runs first and the row-interactivity handler runs
            // second, because listeners fire in the order they were added.
            component.tgDrop.onValueChanged.AddListener(OnSettingAllDrop);
            component.tgRele.onValueChanged.AddListener(OnSettingAllRele);
            component.tgDrop.onValueChanged.AddListener(SetDropInteractive);
            component.tgRele.onValueChanged.AddListener(SetReleInteractive);
        }
    }

    public void RemoveSettingAllInPanel()
    {
        // GetComponentInChildren without includeInactive returns only the first active header
        // found.
        var gsa = View.transGiftListContent.GetComponentInChildren<GiftSettingAll>();
        if (gsa != null)
        {
            // DestroyImmediate removes the header at once, so the replacement added in the same
            // frame never sits beside it.
            UnityEngine.Object.DestroyImmediate(gsa.gameObject);
        }
    }

    void OnRefreshGiftList()
    {
        string liveId;
        string giftStr;
        // If the fetch reports failure, nothing is changed or saved.
        if (HttpFentaroLive.GetUserLiveGiftStr(UserData.Data.user.id, UserData.Data.user.stToken, out liveId, out giftStr))
        {
            LiveConfigData.data.curLiveId = liveId;
            // The fetched room always counts as live type 0, and its gift list is stored into the
            // type-0 config.
            LiveConfigData.data.curLiveType = 0;
            View.inputLiveRoomId.text = LiveConfigData.data.curLiveId;

            // The gift list is replaced only when JsonUtility produces an object and a config for
            // type 0 exists; the room id and type are saved either way.
            var messageGift = JsonUtility.FromJson<MessageGiftData>(giftStr);
            if (messageGift != null)
            {
                if (LiveConfigData.data.GetLiveConfigFromType(LiveConfigData.data.curLiveType, out LiveGiftConfig liveGiftConfig))
                {
                    liveGiftConfig.liveGiftList = messageGift.giftList;
                }
            }
            LiveConfigData.SaveDataAndSync();
            RefreshGiftList();
        }
    }

    void OnSettingAllDrop(bool isOn)
    {
        var liveGiftConfig = LiveConfigData.data.GetCurLiveConfig();
        if (liveGiftConfig != null)
        {
            liveGiftConfig.dropEnable = isOn;
            LiveConfigData.SaveDataAndSync();
        }
        BILog.Instance().LogEvent_GIFT_DROP_SWITCH(isOn);
    }

    void SetDropInteractive(bool isOn)
    {
        foreach (var item in settingObjs)
        {
            item.SetTgDropInteractive(isOn);
        }
    }

    void OnSettingAllRele(bool isOn)
    {
        var liveGiftConfig = LiveConfigData.data.GetCurLiveConfig();
        if (liveGiftConfig != null)
        {
            liveGiftConfig.releEnable = isOn;
            LiveConfigData.SaveDataAndSync();
        }
    }

    void SetReleInteractive(bool isOn)
    {
        foreach (var item in settingObjs)
        {
            item.SetTgReleInteractive(isOn);
        }
    }

    /// <summary>
    /// Rebuilds every gift row from the current config's liveGiftList. It adds default drop and
    /// trigger settings for gifts that have none, then applies the master toggles to the new rows.
    /// </summary>
    void RefreshGiftList()
    {
        //清空设置列表
        RemoveSettingObjsInPanel();

        var liveGiftConfig = LiveConfigData.data.GetCurLiveConfig();
        // With no config or no gift list, the old rows are still removed and the list is left
        // empty.
        if (liveGiftConfig == null || liveGiftConfig.liveGiftList == null)
        {
            return;
        }

        // Becomes true only when a default setting is added, so plain redraws skip the save.
        bool needUpdateLocalCache = false;

        //根据当前选择的直播类型显示礼物列表
        for (int i = 0; i < liveGiftConfig.liveGiftList.Length; ++i)
        {
            var item = liveGiftConfig.liveGiftList[i];

            // Example: with gifts 5, 7 and 9, where only 9 lacks a drop entry, one GiftDropConfig
            // is built from gift 9 and appended, and one save runs after the loop. Entries for
            // gifts no longer in the list stay in the config.
            var dropSetting = liveGiftConfig.FindDropConfig(item.giftId);
            if (dropSetting == null)
            {
                dropSetting = new GiftDropConfig(item);
                liveGiftConfig.dropConfigs.Add(dropSetting);
                needUpdateLocalCache = true;
            }

            var releSetting = liveGiftConfig.FindReleConfig(item.giftId);
            if (releSetting == null)
            {
                releSetting = new GiftReleConfig(item);
                liveGiftConfig.releConfigs.Add(releSetting);
                needUpdateLocalCache = true;

            }
            CreateGiftSetting(dropSetting, releSetting, item);
        }

        //更新缓存
        if (needUpdateLocalCache)
        {
            LiveConfigData.SaveDataAndSync();
        }

        // New rows take their interactivity from the config's master flags, matching the header
        // toggles.
        SetDropInteractive(liveGiftConfig.dropEnable);
        SetReleInteractive(liveGiftConfig.releEnable);
    }


    public void RemoveSettingObjsInPanel()
    {
        // GetComponentsInChildren without includeInactive finds only active rows.
        var gsos = View.transGiftListContent.GetComponentsInChildren<GiftSettingObj>();
        foreach (var item in gsos)
        {
            UnityEngine.Object.DestroyImmediate(item.gameObject);
        }
        // Also drops any entries whose objects were not found above, so the master toggles only
        // reach rows made afterwards.
        settingObjs.Clear();
    }


    /// <summary>
    /// Instantiates one gift row and binds it to the given drop and trigger setting objects.
    /// </summary>
    GameObject CreateGiftSetting(GiftDropConfig dropSetting, GiftReleConfig releSetting, MessageGiftItem gift)
    {
        GameObject gameObject = UILoadManager.get("SubPrefab/GiftSettingObj");
        // The row object is named after the gift id.
        gameObject.name = gift.giftId.ToString();
        gameObject.transform.SetParent(View.transGiftListContent, false);
        var gso = gameObject.GetComponent<GiftSettingObj>();

        gso.textName.text = gift.giftName;
        // The states are set before the listeners, so building a row triggers no saves.
        gso.tgDrop.isOn = dropSetting.enable;
        gso.tgRele.isOn = releSetting.enable;

        // The lambdas capture these setting instances, so a toggle writes straight into the
        // matching entry of the config's lists.
        gso.tgDrop.onValueChanged.AddListener(f => OnSettingObjDrop(dropSetting, f));
        gso.tgRele.onValueChanged.AddListener(f => OnSettingObjRele(releSetting, f));

        // The edit buttons open a sub-editor by sending the setting's id, which the trigger editor
        // passes to FindReleConfig.
        gso.btnDrop.onClick.AddListener(() => OnEditSettingObjDrop(dropSetting));
        gso.btnRele.onClick.AddListener(() => OnEditSettingObjRele(releSetting));

        settingObjs.Add(gso);
        return gameObject;
    }

    void OnSettingObjDrop(GiftDropConfig dropSetting, bool isOn)
    {
        dropSetting.enable = isOn;
        LiveConfigData.SaveDataAndSync();
    }

    void OnSettingObjRele(GiftReleConfig releSetting, bool isOn)
    {
        releSetting.enable = isOn;
        LiveConfigData.SaveDataAndSync();
    }

    void OnEditSettingObjDrop(GiftDropConfig dropSetting)
    {
        SendNotification("show_giftDrop", dropSetting.id);
    }

    void OnEditSettingObjRele(GiftReleConfig releSetting)
    {
        SendNotification("show_giftRele", releSetting.id);
    }
}
