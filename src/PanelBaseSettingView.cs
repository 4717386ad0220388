/*
 * Drives the base settings panel. Start fills the anti-aliasing and frame-rate dropdowns, restores
 * them from AppMain.SettingData and wires each control to a handler. Changes are stored in
 * AppMain.SettingData and forwarded through ProcessSender.DoProcessCall as named function calls
 * whose parameters are strings. The clear-cache button asks for confirmation, then resets each
 * stored data set, reloads it here and through a process call, and sends PureMVC notifications so
 * the matching panels refresh. The update button queries ForceUpdateManager and shows
 * latestVersion when IsCanUpdate is false.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.IO;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using ForceUpdate;
using CdMsg;
using PureMVC.Patterns;

public class PanelBaseSettingView : MonoBehaviour
{
    /// <summary>
    /// Indexed in parallel with aaDescs by the dropdown value. For example, index 1 shows "2x" and
    /// sends 2 to QualitySetting.
    /// </summary>
    int[] aaValues = new int[] { 0, 2, 8 };
    string[] aaDescs = new string[] { "Disabled", "2x", "8x" }; 

    /// <summary>
    /// The dropdown index selects both the option text and the value sent to FpsSetting. For
    /// example, index 2 shows "20" and sends "20".
    /// </summary>
    int[] fpsValues = new int[] { 60, 30, 20 };

    public Button btnClearCache;
    public Button updateBtn;
    public Button btnOpenPath;
    public Dropdown aa;
    public Dropdown fps;
    public Toggle tgShowFps;
    public Toggle tgMipMap;
    public Text verionText;
    public GameObject latestVersion;


    private void Start()
    {
        aa.options.Clear();
        for (int i = 0; i < aaDescs.Length; i++)
        {
            Dropdown.OptionData temp = new Dropdown.OptionData();
            temp.text = aaDescs[i];
            aa.options.Add(temp);
        }
        if (aa.options.Count > 0)
        {
            // The stored AAIndex must be 0 to 2, or aaDescs[aaIndex] throws. The value is assigned
            // before the listener is attached, so restoring it does not reach OnAaValueChanged.
            var aaIndex = AppMain.SettingData.AAIndex;
            aa.value = aaIndex;
            aa.captionText.text = aaDescs[aaIndex];
        }

        aa.onValueChanged.AddListener(OnAaValueChanged);

        fps.options.Clear();
        for (int i = 0; i < fpsValues.Length; i++)
        {
            Dropdown.OptionData temp = new Dropdown.OptionData();
            temp.text = fpsValues[i].ToString();
            fps.options.Add(temp);
        }
        if (fps.options.Count > 0)
        {
            var fpsIndex = AppMain.SettingData.FPSIndex;
            fps.value = fpsIndex;
            fps.captionText.text = fpsValues[fpsIndex].ToString();
            // The listener is not attached yet, so the restored rate is sent here once. Only the
            // process call is made; Application.targetFrameRate is set only in OnFpsValueChanged.
            ProcessSender.Instance.DoProcessCall(new FunCall()
            {
                Namespace = "AppMain",
                className = "AppMain",
                MethodName = "FpsSetting",
                parameters = new FunParam[]{
                                new FunParam() { IntValue = fpsValues[fpsIndex].ToString()},
                        }
            });
        }

        fps.onValueChanged.AddListener(OnFpsValueChanged);

        tgShowFps.onValueChanged.AddListener(OnSwitchShowFPS);

        // Set before the listener is added, so restoring the saved state does not trigger
        // OnMipMapChanged or its two calls.
        tgMipMap.isOn = AppMain.SettingData.MipmapEnable;
        tgMipMap.onValueChanged.AddListener(OnMipMapChanged);

        btnClearCache.onClick.AddListener(OnClearCache);
        updateBtn.onClick.AddListener(CheckUpdate);

        btnOpenPath.onClick.AddListener(OnOpenLogPath);
        // Shows a fixed label followed by "V" and the current app version string.
        verionText.text = "当前版本：V"+AppManager.AppVersion.CurrentAppVersion.AppVersionStr;
    }

    private void OnEnable()
    {
        // Runs each time the panel is enabled, so the marker from an earlier check stays hidden
        // until a new check answers.
        latestVersion.SetActive(false);
    }

    private void OnAaValueChanged(int value)
    {
        // The aa check uses Unity's object truth test, which is false for a destroyed dropdown.
        // Picking the index that is already stored sends nothing.
        if (aa && AppMain.SettingData.AAIndex != value)
        {
            AppMain.SettingData.AAIndex = value;
            // Sends the sample count, not the index. For example, AAIndex 2 sends "8".
            ProcessSender.Instance.DoProcessCall(new FunCall()
            {
                Namespace = "AppMain",
                className = "AppMain",
                MethodName = "QualitySetting",
                parameters = new FunParam[]{
                                new FunParam() { IntValue = aaValues[AppMain.SettingData.AAIndex].ToString()},
                        }
            });
        }
    }

    /// <summary>
    /// Public because PanelBaseSettingMediator also calls it for SET_FPS_SETTING. An index equal to
    /// the stored one is ignored.
    /// </summary>
    public void OnFpsValueChanged(int value)
    {
        if (fps && AppMain.SettingData.FPSIndex != value)
        {
            AppMain.SettingData.FPSIndex = value;
            // The local target rate comes from AppMain.ConstantConfig.fpsOfMenu, while the process
            // call sends fpsValues at the same index. The index must therefore be valid in both
            // arrays.
            Application.targetFrameRate = AppMain.ConstantConfig.fpsOfMenu[value];
            ProcessSender.Instance.DoProcessCall(new FunCall()
            {
                Namespace = "AppMain",
                className = "AppMain",
                MethodName = "FpsSetting",
                parameters = new FunParam[]{
                                new FunParam() { IntValue = fpsValues[value].ToString()},
                        }
            });
        }
    }

    /// <summary>
    /// Sent on every toggle change, with no comparison and nothing stored in SettingData. The bool
    /// travels as its ToString text, "True" or "False".
    /// </summary>
    private void OnSwitchShowFPS(bool value)
    {
        ProcessSender.Instance.DoProcessCall(new FunCall()
        {
            Namespace = "",
            className = "ShowFPS",
            MethodName = "SwitchShowFPS",
            parameters = new FunParam[]{
                                new FunParam() { BoolValue = value.ToString()},
                        }
        });
    }

    private void OnMipMapChanged(bool value)
    {
        if (AppMain.SettingData.MipmapEnable != value)
        {
            // The new value is stored before both calls go out in a fixed order: first the general
            // settings update, then the mipmap switch.
            AppMain.SettingData.MipmapEnable = value;

            //1.通知mono修改值
            ProcessSender.Instance.DoProcessCall(new FunCall()
            {
                Namespace = "",
                className = "MessageNotifier",
                MethodName = "ForceSettingDataUpdate",
            });
            //2.通知Cdplayer，只会开启或关闭mipmap，不会改变值。
            ProcessSender.Instance.DoProcessCall(new FunCall()
            {
                Namespace = "",
                className = "MessageNotifier",
                MethodName = "MipMapEnableChanged",
                parameters = new FunParam[]{
                        new FunParam() { BoolValue = value.ToString()},
                }
            });
        }
    }

    private void OnClearCache()
    {
        // Shows a two-button confirmation warning that all uploaded content will be deleted for
        // good. ClearCache runs only on the confirm button, and both buttons close the box first.
        messageBox_manager.getDoubleButton("清空内容",
        "此操作会删除所有上传内容，且无法找回，确定要清空所有内容吗？",

        "确定",

        "取消", () =>
        {
            messageBox_manager.Close();
            ClearCache();
        }, () =>
        {
            messageBox_manager.Close();
        }, true);
    }

    private void CheckUpdate()
    {
        // The coroutine only sends the request and yields one frame. The answer arrives later
        // through UpdateCallBack.
        StartCoroutine(CheckNeedForceUpdate());
    }

    private void OnOpenLogPath()
    {
        try
        {
            //打开文件夹
            var rootPath = string.Format("{0}..\\..\\", Application.persistentDataPath);
            DirectoryInfo root = new DirectoryInfo(rootPath);
            var fullpath = root.FullName.Replace("\\", "/");
            // Creates the folder when it is missing, so OpenURL has a directory to open.
            if (!Directory.Exists(fullpath))
            {
                Directory.CreateDirectory(fullpath);
            }
            Application.OpenURL("file:///" + fullpath);
        }
        catch (System.Exception e)
        {
            // Any failure while resolving, creating or opening the folder is only logged, and
            // nothing is opened.
            Debug.LogError("打开文件夹错误：" + e);
            return;
        }
    }

    IEnumerator CheckNeedForceUpdate()
    {
        // UpdateCallBack is passed as the callback that receives the ForceUpdateInfo.
        AppManager.ForceUpdateManager.SendMessage(UpdateCallBack);
        yield return null;
    }

    private void UpdateCallBack(ForceUpdateInfo forceUpdateInfo)
    {
        // The marker is visible only when no update is available.
        latestVersion.SetActive(!forceUpdateInfo.IsCanUpdate());
    }

    private void ClearCache()
    {        
        //隐藏角色
        CdMsg.ProcessSender.Instance.DoProcessCall(new CdMsg.FunCall()
        {
            Namespace = "AppMain",
            className = "RoleManager",
            MethodName = "SetRoleVisible",
            parameters = new CdMsg.FunParam[]{
                        new CdMsg.FunParam() { BoolValue = "False"},
                }

        });


        //清空表情缓存
        AppMain.CustomRoleData.Reset();
        // Most data sets follow the same pattern. Reset clears the local copy, Json2Instance
        // reloads it here, the same Json2Instance is requested through a process call, and a
        // notification tells the matching panel to refresh.
        AppMain.CustomRoleData.Json2Instance();
        CdMsg.ProcessSender.Instance.DoProcessCall(new CdMsg.FunCall()
        {
            Namespace = "AppMain",
            className = "CustomRoleData",
            MethodName = "Json2Instance",
        });
        Facade.Instance.SendNotification("refresh_myBuildRole", null);

        AppMain.Live2DRoleData.Reset();
        AppMain.Live2DRoleData.Json2Instance();
        CdMsg.ProcessSender.Instance.DoProcessCall(new CdMsg.FunCall()
        {
            Namespace = "AppMain",
            className = "Live2DRoleData",
            MethodName = "Json2Instance",
        });
        Facade.Instance.SendNotification("refresh_live2Drole", null);

        AppMain.VRMRoleData.Reset();
        AppMain.VRMRoleData.Json2Instance();
        CdMsg.ProcessSender.Instance.DoProcessCall(new CdMsg.FunCall()
        {
            Namespace = "AppMain",
            className = "VRMRoleData",
            MethodName = "Json2Instance",
        });
        Facade.Instance.SendNotification("refresh_VRMrole", null);

        AppMain.HotKeyData.Reset();
        AppMain.HotKeyData.Json2Instance();
        CdMsg.ProcessSender.Instance.DoProcessCall(new CdMsg.FunCall()
        {
            Namespace = "AppMain",
            className = "HotKeyData",
            MethodName = "Json2Instance",
        });
        Facade.Instance.SendNotification("refresh_hotkey", null);
        // Hotkeys get two notifications, a refresh and a reset.
        Facade.Instance.SendNotification("reset_hotkey", null);

        AppMain.ExpressionData.Reset();
        AppMain.ExpressionData.Json2Instance();
        // ExpressionData is reloaded here and through a process call, but no notification follows.
        CdMsg.ProcessSender.Instance.DoProcessCall(new CdMsg.FunCall()
        {
            Namespace = "AppMain",
            className = "ExpressionData",
            MethodName = "Json2Instance",
        });

        AppMain.SceneData.Reset();
        // SceneData uses SaveAndSync instead of Json2Instance and has no separate process call
        // here. It sends separate reset notifications for scene and decoration.
        AppMain.SceneData.SaveAndSync();
        Facade.Instance.SendNotification("reset_scene", null);
        Facade.Instance.SendNotification("reset_decoration", null);

        AppMain.MMDActionData.Reset();
        AppMain.MMDActionData.Json2Instance();
        CdMsg.ProcessSender.Instance.DoProcessCall(new CdMsg.FunCall()
        {
            Namespace = "AppMain",
            className = "MMDActionData",
            MethodName = "Json2Instance",
        });
        Facade.Instance.SendNotification("refresh_mmdaction", null);

        AppMain.RoleTransJson.Reset();
        // Unlike the others, RoleTransJson calls Instance2Json locally after Reset. The process
        // call still asks for Json2Instance.
        AppMain.RoleTransJson.Instance2Json();
        CdMsg.ProcessSender.Instance.DoProcessCall(new CdMsg.FunCall()
        {
            Namespace = "AppMain",
            className = "RoleTransJson",
            MethodName = "Json2Instance",
        });

        AppMain.GiftDropData.Reset();
        AppMain.GiftDropData.Json2Instance();
        CdMsg.ProcessSender.Instance.DoProcessCall(new CdMsg.FunCall()
        {
            Namespace = "AppMain",
            className = "GiftDropData",
            MethodName = "Json2Instance",
        });
        // GetMDData runs after the reload and before reset_giftDrop is sent.
        AppMain.GiftDropData.GetMDData();
        Facade.Instance.SendNotification("reset_giftDrop", null);
    }
}
