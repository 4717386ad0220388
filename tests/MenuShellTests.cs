using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using AppMain;
using PureMVC.Patterns;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // The menu's shell: the menu program starts (MenuStartTests.Start) and loads LiveToolUI, whose UI root
    // (stubs/Player/scenes.txt) holds the title bar, the top menu, the settings and the window overlays. The scene's
    // AppMain (IsSplit false) runs the start-up: the stores and the facade's launch (MyFacade); each ProcessSender call
    // reaches its class through the scene's ProcessReceiver at once, and the tests record it from OnSendMsg.
    public class MenuShellTests : IClassFixture<ServerStandIn>, IDisposable
    {
        readonly ServerStandIn m_Server;
        public MenuShellTests(ServerStandIn server) { m_Server = server; }
        public void Dispose() => End();

        const string Base = "UIRoot/PanelSettings/Panel_baseSetting/";

        // Job J10: the update check on demand; the stand-in's versions (release 1.0.0, this version) offer nothing newer,
        // so the "latest version" mark shows. The label shows the version.
        [Fact]
        public void CheckUpdateMarksTheLatestVersion()
        {
            Launch(m_Server);
            OpenBaseSettings();
            Assert.Equal("当前版本：V" + AppManager.AppVersion.CurrentAppVersion.AppVersionStr, Find(Base + "verionText").GetComponent<Text>().text);
            GameObject mark = Find(Base + "updateBtn/latestVersion");
            Assert.False(mark.activeSelf);

            Click(Base + "updateBtn");
            MenuStartTests.Until(() => mark.activeSelf);
            Assert.Contains(m_Server.Requests(), r => r.Contains("/rest/app/upgrade/check"));
        }

        // Job J45: resolution, anti-aliasing, frame rate, show FPS and mip maps go to the view by name (the scene's ShowFPS
        // turns its display on); all but show FPS stay in SettingSet.json, and at the next start the panel shows them and
        // sends the saved frame rate again.
        [Fact]
        public void BaseSettingsAreSentAndKeptAcrossARestart()
        {
            string data = Launch(m_Server);
            OpenBaseSettings();
            Find(Base + "resolution").GetComponent<Dropdown>().value = 1;
            Find(Base + "aa").GetComponent<Dropdown>().value = 1;
            Find(Base + "fps").GetComponent<Dropdown>().value = 2;
            Find(Base + "tgShowFps").GetComponent<Toggle>().isOn = true;
            // The view's side of the two mipmap notices: the settings file is read again, the switch goes to its listeners.
            var heard = new List<object>();
            Facade.Instance.RegisterMediator(new Listener("MipMapEnableChanged", heard));
            Find(Base + "tgMipMap").GetComponent<Toggle>().isOn = true;
            // The switch slides its dot over animTime and takes clicks again when its colour has arrived.
            var mipMap = Find(Base + "tgMipMap").GetComponent<ToggleAnim>();
            Assert.False(mipMap.interactable);
            MenuStartTests.Until(() => mipMap.interactable);
            Assert.Equal(9f, mipMap.dot.transform.localPosition.x);

            Assert.Contains(Calls, c => c.StartsWith("AppMain\nAppMain\nResolutionSetting\n") && c.Contains("\"IntValue\":\"2560\"") && c.Contains("\"IntValue\":\"1440\""));
            Assert.Contains(Calls, c => c.StartsWith("AppMain\nAppMain\nQualitySetting\n") && c.Contains("\"IntValue\":\"2\""));
            Assert.Contains(Calls, c => c.StartsWith("AppMain\nAppMain\nFpsSetting\n") && c.Contains("\"IntValue\":\"20\""));
            // The menu's own rate (fpsOfMenu, 24), then the view's (20), which the receiver sets in this one process.
            Assert.Equal(20, Application.targetFrameRate);
            Assert.Contains(Calls, c => c.StartsWith("\nShowFPS\nSwitchShowFPS\n") && c.Contains("\"BoolValue\":\"True\""));
            Assert.True(UnityEngine.Object.FindObjectOfType<ShowFPS>().fpsShow, "the scene's ShowFPS shows the rate");
            Assert.Contains("\nMessageNotifier\nForceSettingDataUpdate\n", Calls);
            Assert.Contains(Calls, c => c.StartsWith("\nMessageNotifier\nMipMapEnableChanged\n") && c.Contains("\"BoolValue\":\"True\""));
            Assert.True(SettingData.MipmapEnable);
            Assert.Equal(new object[] { true }, heard);

            string saved = File.ReadAllText(Path.Combine(data, "SettingSet.json"));
            End();
            Launch(m_Server, dir => File.WriteAllText(Path.Combine(dir, "SettingSet.json"), saved));
            OpenBaseSettings();
            Assert.Equal(1, Find(Base + "resolution").GetComponent<Dropdown>().value);
            Assert.Equal(1, Find(Base + "aa").GetComponent<Dropdown>().value);
            Assert.Equal("20", Find(Base + "fps/Label").GetComponent<Text>().text);
            Assert.True(Find(Base + "tgMipMap").GetComponent<Toggle>().isOn);
            Assert.Contains(Calls, c => c.StartsWith("AppMain\nAppMain\nFpsSetting\n") && c.Contains("\"IntValue\":\"20\""));
        }

        // Job J45, a saved frame-rate index outside the list: the panel indexes its table with it, so its Start ends in
        // IndexOutOfRangeException (logged), before it sends the frame rate or wires the rest of the panel. The start-up
        // indexes the view's rates with it first (PelsaNiaHandler's Init_Setting) and stops there, before the facade's
        // launch, which the test then runs as AppMain would have.
        [Fact]
        public void FrameRateIndexOutsideTheListStopsThePanelStart()
        {
            var exceptions = new List<string>();
            Action<string, LogType> onLog = (text, type) => { if (type == LogType.Exception) exceptions.Add(text); };
            Debug.Logged += onLog;
            try
            {
                Launch(m_Server, dir => { SettingData.Json2Instance(); SettingData.FPSIndex = 5; });
                MyFacade.GetInstance().Launch();
                OpenBaseSettings();
            }
            finally { Debug.Logged -= onLog; }

            Assert.Contains(exceptions, e => e.Contains("IndexOutOfRangeException") && e.Contains("PelsaNiaHandler.Init_Setting"));
            Assert.Contains(exceptions, e => e.Contains("IndexOutOfRangeException") && e.Contains("PanelBaseSettingView.Start"));
            Assert.DoesNotContain(Calls, c => c.Contains("\nFpsSetting\n"));
            Assert.Equal("", Find(Base + "verionText").GetComponent<Text>().text ?? "");
        }

        // Job J46: clear all content, after the confirmation box: the stores' files go, the view is asked to hide the
        // role and reload each store, and the lists are told to refresh. (The last store, GiftDropData, reloads from the
        // packaged defaultRes/GiftDropSet.json, which comes with the gifts; until then its reload throws, as logged.)
        [Fact]
        public void ClearAllContentResetsTheStores()
        {
            string data = Launch(m_Server, dir =>
            {
                File.WriteAllText(Path.Combine(dir, "HotKeySet.json"), "{\"mainKey\": \"Alt\", \"keysListener\": [\"q\"]}");
                File.WriteAllText(Path.Combine(dir, "Live2DRoleSet.json"), "{\"roles\": [{\"id\": \"l2d\"}]}");
                Directory.CreateDirectory(Path.Combine(dir, "Live2DRole", "l2d"));
            });
            var heard = new List<object>();
            Facade.Instance.RegisterMediator(new Listener("refresh_live2Drole", heard));
            OpenBaseSettings();
            Calls.Clear();
            Click(Base + "btnClearCache");
            Assert.NotNull(messageBox_manager.cur);
            messageBox_manager.cur.GetComponent<MessageBox>().Btn1.onClick.Invoke();

            Assert.False(File.Exists(Path.Combine(data, "HotKeySet.json")));
            Assert.False(Directory.Exists(Path.Combine(data, "Live2DRole")));
            Assert.Null(HotKeyData.data.mainKey);
            Assert.Empty(Live2DRoleData.data.roles);
            Assert.Single(heard);
            Assert.Equal("AppMain\nRoleManager\nSetRoleVisible\n", Calls[0].Substring(0, Calls[0].IndexOf('[')));
            foreach (string store in new[] { "CustomRoleData", "Live2DRoleData", "VRMRoleData", "HotKeyData", "ExpressionData", "MMDActionData", "RoleTransJson" })
                Assert.Contains("AppMain\n" + store + "\nJson2Instance\n", Calls);
        }

        // Job J47: open the log folder: the code hands the folder above the data folder to OpenURL as a file URL.
        [Fact]
        public void OpenLogFolderHandsTheFolderToOpenURL()
        {
            string data = Launch(m_Server);
            OpenBaseSettings();
            int before = Application.OpenedUrls.Count;
            Click(Base + "btnOpenPath");

            string url = Application.OpenedUrls.Skip(before).Single();
            Assert.StartsWith("file:///", url);
            Assert.Equal(Path.GetDirectoryName(data), Path.GetFullPath(url.Substring("file:///".Length)).TrimEnd('/'));
        }

        // Job J48: the title bar minimises the menu window (its close button ends the program: ProcessHandleTests, a real
        // process). The UI root sized the window to 448x720 times the scale.
        [Fact]
        public void TitleBarMinimisesTheMenu()
        {
            Launch(m_Server, dir => { });
            int[] rect = WindowRect();
            Assert.Equal((int)(448 * AppVar.scaleRate), rect[2] - rect[0]);
            Assert.Equal((int)(720 * AppVar.scaleRate), rect[3] - rect[1]);
            Assert.Equal(AppVar.scaleRate, Find("UIRoot").GetComponent<CanvasScaler>().scaleFactor);

            Click("UIRoot/PanelTop/btnMinisize");
            Assert.NotEqual(0, WindowLong(-16) & 0x20000000);   // WS_MINIMIZE
        }

        // Job J49: desktop pendant mode (AppMain.SwitchPendantMode has no caller): each refresh keeps the window
        // borderless, layered and topmost; off gives its frame and z-order back.
        [Fact]
        public void PendantModeFloatsTheWindowAndOffRestoresIt()
        {
            int style = WindowLong(-16), exStyle = WindowLong(-20);
            PendantWindow.PendantRefresh();
            PendantWindow.PendantRefresh();
            Assert.NotEqual(0, WindowLong(-16) & unchecked((int)0x80000000));   // WS_POPUP
            Assert.NotEqual(0, WindowLong(-20) & 0x00080000);                   // WS_EX_LAYERED
            Assert.NotEqual(0, WindowLong(-20) & 0x00000008);                   // WS_EX_TOPMOST

            PendantWindow.PendantOff();
            Assert.Equal(style, WindowLong(-16));
            Assert.Equal(exStyle & ~0x8, WindowLong(-20));
        }

        // Job J50: a toast shows under the window's toast root and goes after its time; the loading mask; the context
        // menu's options and choice; the new-feature popup and its close area.
        [Fact]
        public void ToastsMasksContextMenuAndNewFeature()
        {
            Launch(m_Server);
            Transform toasts = Find("UIRoot/PanelWindow/panelToast/root").transform;
            AppManager.Toast.NormalToast("saved", 0.3f);
            Engine.Frame();
            Assert.Equal("saved", toasts.GetChild(0).Find("Text").GetComponent<Text>().text);
            float shown = Time.time;
            MenuStartTests.Until(() => toasts.childCount == 0);
            Assert.True(Time.time - shown >= 0.2f, "shown " + shown + " gone " + Time.time);

            GameObject mask = Find("UIRoot/PanelWindow/mask");
            Facade.Instance.SendNotification("mask_windowLoading", true);
            Assert.True(mask.activeSelf, "mask");
            Assert.True(mask.transform.GetChild(0).GetChild(1).gameObject.activeSelf, "loading");
            Facade.Instance.SendNotification("mask_windowLoading", false);
            Assert.False(mask.activeSelf);

            string chosen = null;
            Action<string> onOption = o => chosen = o;
            Panel_contextMenu.OnOptionClick += onOption;
            try
            {
                Facade.Instance.SendNotification("contextMenu_items", new[] { "复制", "粘贴" });
                Facade.Instance.SendNotification("contextMenu_window", new Vector2(50, 300));
                Panel_contextMenu menu = Find("UIRoot").GetComponentInChildren<Panel_contextMenu>();
                Assert.True(menu.transform.parent.parent == Find("UIRoot").transform);
                Button[] options = menu.GetComponentsInChildren<Button>().Where(b => b.name != "option").ToArray();
                Assert.Equal(new[] { "复制", "粘贴" }, options.Select(b => b.GetComponentInChildren<Text>().text));
                options[1].onClick.Invoke();
                Assert.Equal("粘贴", chosen);
                Assert.False(menu.transform.parent.gameObject.activeSelf);
            }
            finally { Panel_contextMenu.OnOptionClick -= onOption; }

            GameObject feature = Find("UIRoot/PanelWindow/newFeature");
            Facade.Instance.SendNotification("SHOW_NEW_FEATURE");
            Assert.True(feature.activeSelf);
            feature.transform.GetChild(1).GetComponent<EventListener>().OnPointerClick(
                new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left });
            Assert.False(feature.activeSelf);
        }

        // ---- the menu's shell ----

        // Job J10 against a stand-in whose release (1.2.0) is newer than this version: the mark stays hidden.
        public class NewerVersion : IClassFixture<MenuForcedUpdateTests.ForcedUpdateServer>, IDisposable
        {
            readonly ServerStandIn m_Server;
            public NewerVersion(MenuForcedUpdateTests.ForcedUpdateServer server) { m_Server = server; }
            public void Dispose() => End();

            [Fact]
            public void CheckUpdateLeavesTheMarkHidden()
            {
                bool answered = false;
                Action<string, LogType> onLog = (text, type) => answered |= text.StartsWith("update check: version 1.0.0, canUpgrade True");
                Launch(m_Server);
                OpenBaseSettings();
                Debug.Logged += onLog;
                try
                {
                    Click(Base + "updateBtn");
                    MenuStartTests.Until(() => answered);
                }
                finally { Debug.Logged -= onLog; }
                Engine.Frame();
                Assert.False(Find(Base + "updateBtn/latestVersion").activeSelf);
            }
        }

        static readonly List<string> Calls = new List<string>();   // ProcessSender calls: "Namespace\nclass\nmethod\nparams"

        static void OnCall(string msg, CdMsg.MsgSource source)
        {
            Calls.Add(msg.Substring(CdMsg.MsgType.Call.ToString().Length));
        }

        // Starts the menu to LiveToolUI on a new data folder (seed fills it first); AppMain's start-up runs the facade's
        // launch: the proxy, the UI root's mediator and the shell's panels' mediators on the scene's objects.
        static string Launch(ServerStandIn server, Action<string> seed = null)
        {
            End();
            string data = MenuStartTests.Start(server, seed ?? (dir => { }));
            MenuStartTests.Until(() => MenuStartTests.Loaded.Contains("LiveToolUI") && Engine.Roots().Any(r => r.name == "UIRoot"));
            Engine.Frame();
            CdMsg.ProcessSender.Instance.OnSendMsg += OnCall;
            Assert.Same(MyFacade.GetInstance(), Facade.Instance);
            return data;
        }

        static void End()
        {
            Calls.Clear();
            messageBox_manager.cur = null;
            MenuStartTests.End();
        }

        // The settings page of the top menu, then its base tab, as the user clicks them; the panel starts at the frame.
        static void OpenBaseSettings()
        {
            Find("UIRoot/PanelTopMenu/tgSettings").GetComponent<Toggle>().isOn = true;
            Assert.True(Find("UIRoot/PanelSettings").activeSelf);
            Find("UIRoot/PanelSettings/tgBase").GetComponent<Toggle>().isOn = true;
            Assert.True(Find(Base.TrimEnd('/')).activeSelf);
            Assert.False(Find("UIRoot/PanelSettings/Panel_faceSetting").activeSelf);
            Engine.Frame();
        }

        static GameObject Find(string path)
        {
            string[] parts = path.Split(new[] { '/' }, 2);
            GameObject root = Engine.Roots().FirstOrDefault(r => r.name == parts[0]);
            return parts.Length == 1 || root == null ? root : root.transform.Find(parts[1])?.gameObject;
        }

        static void Click(string path) => Find(path).GetComponent<Button>().onClick.Invoke();

        // The window's state through WindowsTools' own user32 imports (mapped to the Win32 stand-in).
        static int WindowLong(int index) => (int)typeof(WindowsTools).GetMethod("GetWindowLong", BindingFlags.NonPublic | BindingFlags.Static)
            .Invoke(null, new object[] { WindowsTools.ThisWnd, index });

        static int[] WindowRect()
        {
            MethodInfo get = typeof(WindowsTools).GetMethod("GetWindowRect", BindingFlags.NonPublic | BindingFlags.Static);
            var args = new object[] { WindowsTools.ThisWnd, null };
            get.Invoke(null, args);
            object rect = args[1];
            return new[] { "Left", "Top", "Right", "Bottom" }.Select(f => (int)rect.GetType().GetField(f).GetValue(rect)).ToArray();
        }

        // Hears one notification, as a view of the program would.
        sealed class Listener : Mediator
        {
            public new const string NAME = "MenuShellTests.Listener";
            readonly string m_Name;
            readonly List<object> m_Heard;
            public Listener(string name, List<object> heard) : base(NAME) { m_Name = name; m_Heard = heard; }
            public override IList<string> ListNotificationInterests() => new List<string> { m_Name };
            public override void HandleNotification(PureMVC.Interfaces.INotification notification) => m_Heard.Add(notification.Body);
        }
    }
}
