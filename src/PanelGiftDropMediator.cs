/*
 * Drives the gift-drop settings panel, a PureMVC mediator over PanelGiftDropView. A
 * "show_giftDrop" notification selects the GiftDropConfig for one gift from the current live
 * config, and UpdateUI copies its fields into the widgets. Widget listeners wired once in InitUI
 * write each edit back into that same dropSetting, push the whole config through ProcessSender via
 * ChangeSettingData, and persist it with Instance2Json. Texture thumbnails are rebuilt from
 * dropSetting.textures after every add, replace or delete, and m_leftClickID carries the hovered
 * thumbnail's index to the delete and replace actions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using AppMain;
using BI;
using CdMsg;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PanelGiftDropMediator : Mediator
{
    public const string NAME = "PanelGiftDropMediator";
    PanelGiftDropView View;
    GiftDropConfig dropSetting;
    /// <summary>
    /// Index into dropSetting.textures of the thumbnail the pointer last entered; DeleteToggle and
    /// OnBtnChangeTexture act on this entry.
    /// </summary>
    int m_leftClickID = 0;
    /// <summary>
    /// While true, OnBtnAddTexture does nothing; OnBtnChangeTexture sets it and the thumbnail click
    /// handler clears it after that call returns.
    /// </summary>
    bool m_isUploadingTexture = false;
    private const int c_maxTextureLimit = 30;
    private const string c_maxTextureReached = "可添加的掉落图片数量已到达上限，请删除图片或更换图片~";

    public PanelGiftDropMediator(object viewComponent) : base(NAME, viewComponent)
    {
        if (ViewComponent != null)
        {
            // View stays null when no view component is passed, and InitUI below dereferences it
            // right away, so a GameObject carrying PanelGiftDropView is required.
            View = ((GameObject)ViewComponent).GetComponent<PanelGiftDropView>();
        }
        // 初始化侧边栏礼物
        GiftDropData.GetMDData();
        //初始化UI
        InitUI();
    }

    public override void HandleNotification(INotification notification)
    {
        string name = notification.Name;
        switch (name)
        {
            case "show_giftDrop":
                // The body must be a boxed int; -1 hides the panel, but the config lookup below
                // still runs with that id.
                int giftID = (int)notification.Body;
                View.gameObject.SetActive(giftID != -1); // 强制弹窗展示
                LiveGiftConfig liveConfig = LiveConfigData.data.GetCurLiveConfig();
                if (liveConfig != null)
                {
                    // Assigned even when the lookup fails, so a missing config leaves dropSetting
                    // null and every handler then stops at CheckConfigExist.
                    dropSetting = liveConfig.FindDropConfig(giftID);
                    if (dropSetting != null)
                    {
                        UpdateUI();
                    }
                }
                break;
            case "reset_giftDrop":
                UpdateUI();
                break;
            case "update_giftDrop_data":
                UpdateUI();
                break;
        }
    }

    public override IList<string> ListNotificationInterests()
    {
        List<string> interests = new List<string>();
        interests.Add("show_giftDrop");
        interests.Add("reset_giftDrop");
        interests.Add("update_giftDrop_data");
        return interests;
    }

    public override void OnRegister()
    {
    }

    public override void OnRemove()
    {
    }

    private void InitUI()
    {
        View.m_btnExit.onClick.AddListener(OnExit);
        View.m_btnPreview.onClick.AddListener(OnBtnPreview);
        View.m_sliderGiftScale.onValueChanged.AddListener(OnGiftScaleChanged);
        View.m_inputFieldThreshold.AddListener(OnTriggerThresholdChanged);
        View.m_inputFieldDropNum.AddListener(OnDropNumChanged);
        View.m_inputFieldExistTime.AddListener(OnExistTimeChanged);
        View.m_toggleEnablePhysics.onValueChanged.AddListener(OnEnablePhysicsChanged);
        View.m_inputFieldSpeed.AddListener(OnGiftSpeedChanged);
        View.m_inputFieldMass.AddListener(OnGiftMassChanged);
        View.m_btnAddTexture.onClick.AddListener(OnBtnAddTexture);
        View.m_toggleDropUserIcon.onValueChanged.AddListener(OnDropUserIconChanged);
        View.m_btnMaskDropUserIcon.onClick.AddListener(OnMaskDropIconClicked);
    }

    private void UpdateUI()
    {
        // Nothing has been selected yet, so the widgets keep their current values.
        if (dropSetting == null)
        {
            return;
        }
        View.m_textGiftName.text = dropSetting.name;
        LoadTextureToggles(dropSetting);
        // Unity's Slider.value and Toggle.isOn setters raise onValueChanged when the value
        // actually changes, so this refresh can run the handlers below, which write the same
        // values back and push the config again.
        View.m_sliderGiftScale.value = dropSetting.giftScale;
        View.m_textScale.text = dropSetting.giftScale.ToString("F1") + "倍";
        View.m_inputFieldThreshold.SetValue(dropSetting.triggerThreshold);
        View.m_inputFieldDropNum.SetValue(dropSetting.dropNum);
        View.m_inputFieldExistTime.SetValue((int)dropSetting.giftExistTime);
        View.m_inputFieldSpeed.SetValue((int)dropSetting.giftSpeed);
        View.m_inputFieldMass.SetValue((int)dropSetting.giftMass);
        View.m_toggleEnablePhysics.isOn = dropSetting.enablePhysics;
        View.m_toggleDropUserIcon.isOn = dropSetting.dropUserIcon;
        // With no textures, the mask covers the user-icon toggle so it cannot be switched off, and
        // clicking the mask explains why.
        View.m_btnMaskDropUserIcon.gameObject.SetActive(dropSetting.textures.Count < 1);
    }

    private void LoadTextureToggles(GiftDropConfig dropSetting)
    {
        // Old thumbnails are destroyed immediately rather than at frame end, so they are gone
        // before the new ones are parented into the same container.
        RemoveTextureToggles();
        // Walks the list from last to first, so the newest entries are created first.
        for (int i = dropSetting.textures.Count - 1; i >= 0; i--)
        {
            GiftDropTexture item = dropSetting.textures[i];
            GameObject toggleObj = UILoadManager.get("CustomToggle_Texture");
            toggleObj.name = item.guid;
            toggleObj.transform.SetParent(View.m_textureContent, false);
            toggleObj.GetComponent<PropogateDrag>().scrollView = View.m_scrollRect;
            RectTransform front = toggleObj.transform.Find("radiusMask/front").GetComponent<RectTransform>();
            Texture2D texture = LoadUtils.loadTexture(item.iconPath, true);
            if (texture == null)
            {
                // Falls back to the default texture's icon when an entry's own icon cannot be
                // loaded.
                texture = LoadUtils.loadTexture(FilePath.DataPath + "/GiftDropTexture/" + GiftDropCache.defTextureGUID + "/icon.png", true);
            }
            Sprite tex = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            front.GetComponent<Image>().sprite = tex;
            front.GetComponent<Image>().color = Color.white;
            Toggle toggle = toggleObj.GetComponent<Toggle>();
            toggle.interactable = false;
            // C# for loops share one loop variable, so a copy is taken before it reaches the
            // closures in UpdateSignal; otherwise every toggle would see the final value of i.
            int index = i;
            UpdateSignal(index, toggle, front);
        }
    }

    private void UpdateSignal(int id, Toggle toggle, RectTransform front)
    {
        // Each thumbnail gets its own hidden hover mask with a single Delete action; the mask is
        // shown only while the pointer is over that thumbnail.
        GameObject hover = HoverMaskManager.GetHoverMask(HoverLayout.BotoomCenter,
            new HoverAction[]
            {
                new HoverAction()
                {
                    action = () =>
                    {
                        RemoveToggle();
                    },
                    type = ActionType.Delete
                }
            }
        );
        hover.transform.SetParent(toggle.transform, false);
        hover.transform.position = front.position;
        hover.SetActive(false);

        EventListener.Get(toggle.gameObject).onEnter = (e) =>
        {
            // The delete overlay is offered only when another texture would remain or the
            // user-icon drop is on, so the drop never ends up with neither.
            if (dropSetting != null && (dropSetting.textures.Count > 1 || dropSetting.dropUserIcon))
            {
                hover.SetActive(true);
            }

            // Records which entry the pointer is on; the delete and replace actions rely on this
            // being set before they fire.
            m_leftClickID = id;
            //在版本1.2.2.3而言进入图标始终展示出选中图标
            toggle.isOn = true;
        };

        EventListener.Get(toggle.gameObject).onExit = (e) =>
        {
            hover.SetActive(false);
            toggle.isOn = false;
        };

        EventListener.Get(toggle.gameObject).onLeftClick = (e) =>
        {
            OnBtnChangeTexture();
            // Runs after OnBtnChangeTexture returns, so the flag it set is cleared again before
            // the next add.
            m_isUploadingTexture = false;
        };
    }

    private void RemoveToggle()
    {
        // Asks for confirmation first; only the confirm callback deletes, and both buttons close
        // the box.
        messageBox_manager.getDoubleButton(
            "确认删除",
            "确认要删除该图片？",
            "删除",
            "取消",
            () =>
            {
                DeleteToggle();
                messageBox_manager.Close();
            },
            () =>
            {
                messageBox_manager.Close();
            }, true);
    }

    private void DeleteToggle()
    {
        // Removes the entry at the last hovered index, saves, re-evaluates the user-icon mask for
        // the new count, then rebuilds the thumbnails so their indices match the list again.
        dropSetting.RemoveTexture(m_leftClickID);
        LiveConfigData.SaveDataAndSync();
        View.m_btnMaskDropUserIcon.gameObject.SetActive(dropSetting.textures.Count < 1);
        LoadTextureToggles(dropSetting);
    }

    private void OnExit()
    {
        View.gameObject.SetActive(false);
    }

    public void OnBtnAddTexture()
    {
        if (m_isUploadingTexture)
        {
            return;
        }
        if (!CheckConfigExist())
        {
            return;
        }
        // Caps the list at c_maxTextureLimit (30); the 31st add shows the limit message instead.
        if (dropSetting.textures.Count >= c_maxTextureLimit)
        {
            OnUploadTextureFailed(c_maxTextureReached);
            return;
        }
        // A new entry is built from the config's default texture; the user replaces it afterwards
        // by clicking its thumbnail.
        GiftDropTexture newTexture = new GiftDropTexture(dropSetting.defaultTexture);
        dropSetting.AddTexture(newTexture);

        LiveConfigData.SaveDataAndSync();
        // The list now has at least one entry, so the user-icon toggle no longer needs its mask.
        View.m_btnMaskDropUserIcon.gameObject.SetActive(false);
        LoadTextureToggles(dropSetting);
    }

    public void OnBtnChangeTexture()
    {
        if (!CheckConfigExist())
        {
            return;
        }
        m_isUploadingTexture = true;
        // Only Windows players and the editor get the native file dialog; on other platforms the
        // method just sets the upload flag.
        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
        {
            OpenFileName ofn = new OpenFileName();
            ofn.structSize = Marshal.SizeOf(ofn);
            ofn.filter = "图片文件(*.jpg*.png)\0*.jpg;*.png\0\0";
            // Preallocated buffers that the dialog writes into; maxFile and maxFileTitle tell it
            // their lengths (256 and 64 characters).
            ofn.file = new string(new char[256]);
            ofn.maxFile = ofn.file.Length;
            ofn.fileTitle = new string(new char[64]);
            ofn.maxFileTitle = ofn.fileTitle.Length;
            ofn.initialDir = FilePath.AssetsPath.Replace('/', '\\'); //默认路径
            ofn.title = "选择图片";
            ofn.flags = 0x00080000 | 0x00001000 | 0x00000800 | 0x00000008;
            if (LocalDialog.ShowDialog(ofn, DialogType.Open, true))
            {
                var fileInfo = new System.IO.FileInfo(ofn.file);

                // 5242880 bytes is 5 × 1024 × 1024; larger files show the size message and leave
                // the entry unchanged.
                if (fileInfo.Length > 5242880)
                {
                    Debug.Log("texture size:" + fileInfo.Length);
                    messageBox_manager.getOneButton("图片文件大小超出限制，\n请上传小于5M的图片", "知道啦", () =>
                    {
                        messageBox_manager.Close();
                    }, "提示");
                    return;
                }
                // A fresh guid gives the upload its own folder, so earlier uploads are not
                // overwritten.
                var guid = Guid.NewGuid().ToString();
                var temptexture = new GiftDropTexture(guid);
                var folderTarget = temptexture.dir;
                if (!System.IO.Directory.Exists(folderTarget))
                {
                    System.IO.Directory.CreateDirectory(folderTarget);
                }

                var texture = LoadUtils.loadTexture(ofn.file, true);               
                // The full image is saved as raw.png before Bilinear rescales the same texture in
                // place, so this order keeps the original resolution on disk.
                LoadUtils.saveTexture(texture, folderTarget + "/raw.png");
                TextureScale.Bilinear(texture, 100, 100);
                LoadUtils.saveTexture(texture, folderTarget + "/icon.png");
                // Points the hovered entry at the new folder and marks it as no longer the
                // default, then saves and redraws the thumbnails.
                dropSetting.textures[m_leftClickID].guid = guid;
                dropSetting.textures[m_leftClickID].isDefault = false;
                LiveConfigData.SaveDataAndSync();

                LoadTextureToggles(dropSetting);
            }
        }

    }
    private void RemoveTextureToggles()
    {
        Toggle[] toggles = View.m_textureContent.GetComponentsInChildren<Toggle>();
        foreach (var toggle in toggles)
        {
            // Removing each Toggle's whole GameObject also removes its hover mask and event
            // listeners.
            GameObject.DestroyImmediate(toggle.gameObject);
        }
    }

    private void OnMaskDropIconClicked()
    {
        messageBox_manager.getOneButton(
            "只有一个掉落的图片啦，请添加其他图片后再关闭开关~",
            "知道啦", 
            () =>
            {
                messageBox_manager.Close();
            }, 
            () => 
            { 
                messageBox_manager.Close(); 
            }, "关闭失败");
    }

    private void OnUploadTextureFailed(string hint)
    {
        messageBox_manager.getOneButton(hint, "知道啦", () =>
        {
            messageBox_manager.Close();
        }, () => { messageBox_manager.Close(); }, "上传失败");
    }

    private bool CheckConfigExist()
    {
        if (dropSetting == null)
        {
            // Logs the current live type to show which configuration lacked a drop setting.
            Debug.Log("Menu no gift config: " + LiveConfigData.data.curLiveType);
            return false;
        }
        return true;
    }

    /// <summary>
    /// 「掉落预览」按钮
    /// </summary>
    private void OnBtnPreview()
    {
        if (!CheckConfigExist())
        {
            return;
        }
        // Sends a DropGift call naming GiftDrop.GiftDropHandler with the whole dropSetting wrapped
        // as an AppMain.GiftDropConfig, then logs the preview event.
        ProcessSender.Instance.DoProcessCall(new FunCall()
        {
            Namespace = "GiftDrop",
            className = "GiftDropHandler",
            MethodName = "DropGift",
            parameters = new FunParam[]
            {
                new FunParam(){objectValue = new ObjValue(dropSetting,
                    "GiftDropConfig",
                    "AppMain")},
            }
        });
        BILog.Instance().LogEvent_GIFT_PREVIEW_BUTTON();
    }

    /// <summary>
    /// 「头像掉落」开关
    /// </summary>
    /// <param name="val"></param>
    private void OnDropUserIconChanged(bool val)
    {
        // The user-icon preview follows the toggle even when no config is selected; only the
        // config write depends on CheckConfigExist.
        View.m_userIcon.gameObject.SetActive(val);
        if (!CheckConfigExist())
        {
            return;
        }
        dropSetting.dropUserIcon = val;
        ChangeSettingData();
        LiveConfigData.Instance2Json();
    }

    /// <summary>
    /// 「掉落大小」滑块
    /// </summary>
    /// <param name="val"></param>
    private void OnGiftScaleChanged(float val)
    {
        if (!CheckConfigExist())
        {
            return;
        }
        dropSetting.giftScale = val;
        View.m_textScale.text = val.ToString("F1") + "倍";
        ChangeSettingData();
        LiveConfigData.Instance2Json();
    }

    /// <summary>
    /// 「掉落阈值」输入框
    /// </summary>
    /// <param name="val"></param>
    private void OnTriggerThresholdChanged(string val)
    {
        if (!CheckConfigExist())
        {
            return;
        }
        // Text that does not parse as an int, such as "" or "12a", is ignored and the stored
        // threshold stays as it was.
        if (int.TryParse(val, out int num))
        {
            dropSetting.triggerThreshold = num;
            ChangeSettingData();
            LiveConfigData.Instance2Json();
        }
    }

    /// <summary>
    /// 「掉落数目」输入框
    /// </summary>
    /// <param name="val"></param>
    private void OnDropNumChanged(string val)
    {
        if (!CheckConfigExist())
        {
            return;
        }
        if (int.TryParse(val, out int num))
        {
            dropSetting.dropNum = num;
            ChangeSettingData();
            LiveConfigData.Instance2Json();
        }

    }

    /// <summary>
    /// 「持续时间」输入框
    /// </summary>
    /// <param name="val"></param>
    private void OnExistTimeChanged(string val)
    {
        if (!CheckConfigExist())
        {
            return;
        }
        if (int.TryParse(val, out int num))
        {
            // giftExistTime receives a whole number here, and UpdateUI casts it back to int for
            // display.
            dropSetting.giftExistTime = num;
            ChangeSettingData();
            LiveConfigData.Instance2Json();
        }
    }

    /// <summary>
    /// 「物理效果」开关
    /// </summary>
    /// <param name="val"></param>
    private void OnEnablePhysicsChanged(bool val)
    {
        if (!CheckConfigExist())
        {
            return;
        }
        dropSetting.enablePhysics = val;
        ChangeSettingData();
        LiveConfigData.Instance2Json();

        // The BI event fires only after the config has been updated and saved.
        BILog.Instance().LogEvent_GIFT_PHYSIC_SWITCH(val);
    }

    /// <summary>
    /// 「物理速度」输入框
    /// </summary>
    /// <param name="val"></param>
    private void OnGiftSpeedChanged(string val)
    {
        if (!CheckConfigExist())
        {
            return;
        }
        if (int.TryParse(val, out int num))
        {
            // Speed and mass take whole numbers from their input fields, so fractional values
            // cannot be entered here.
            dropSetting.giftSpeed = num;
            ChangeSettingData();
            LiveConfigData.Instance2Json();
        }
    }

    /// <summary>
    /// 「物理质量」输入框
    /// </summary>
    /// <param name="val"></param>
    private void OnGiftMassChanged(string val)
    {
        if (!CheckConfigExist())
        {
            return;
        }
        if (int.TryParse(val, out int num))
        {
            dropSetting.giftMass = num;
            ChangeSettingData();
            LiveConfigData.Instance2Json();
        }
    }

    /// <summary>
    /// Each setting change sends the entire config as a ChangeGiftDropSetting call, not just the
    /// changed field.
    /// </summary>
    private void ChangeSettingData()
    {
        ProcessSender.Instance.DoProcessCall(new FunCall()
        {
            Namespace = "GiftDrop",
            className = "GiftDropHandler",
            MethodName = "ChangeGiftDropSetting",
            parameters = new FunParam[]
            {
                new FunParam(){objectValue = new ObjValue(dropSetting,
                    "GiftDropConfig",
                    "AppMain")},
            }
        });
    }
}
