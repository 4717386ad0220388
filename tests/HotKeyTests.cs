using System;
using System.Collections.Generic;
using System.IO;
using AppMain;
using DanmuManage;
using UnityEngine;
using Xunit;

namespace Tests
{
    // Hotkeys: the view's HotKeyManager started as AppMain.StartUp starts it (HotKeyManager.GetInstance().Init(),
    // single process: IsSplit false), keys typed as the Player's `key` command types them (through the Win32 stand-in's
    // keyboard, then one frame with them down and one with them up). The cross-process calls are captured from
    // ProcessSender.Instance.OnSendMsg.
    public class HotKeyTests : IDisposable
    {
        readonly List<string> m_Calls = new List<string>();

        public void Dispose()
        {
            Player.Program.ReleaseKeys();
            MenuStartTests.End();
            RoleManager.roleCurrent = null;
            HotKeyData.data = null;
        }

        // Job J36: a hotkey triggers its expression or effect: Ctrl with the listener key A plays an effect (the menu's
        // effect list is told), the two-key combination Alt+B plays a default expression on the default role (its blend
        // shape goes to 100, and the menu's expression list is told); pressing Alt+B again takes the expression off.
        [Fact]
        public void HotKeysPlayTheirEffectAndExpression()
        {
            TestData.NewDataPath();
            HotKeyData.Json2Instance();
            HotKeyData.data.mainKey = MainKeyType.Ctrl.ToString();
            HotKeyData.data.keysListener.Add("a");
            HotKeyData.data.models.Add(new ModelHotKey { keycode1 = (int)VirtualKey.VK_CONTROL, keycode2 = 'A', type = HotKeyType.Effect.ToString(), mapId = "Head" });
            HotKeyData.data.models2.Add(new ModelHotKey2 { keycode1 = (int)VirtualKey.VK_MENU, keycode2 = 'B', type = HotKeyType.Expression.ToString(), mapId = "smile" });
            HotKeyData.Instance2Json();
            SkinnedMeshRenderer face = StartView();

            Key("LeftControl+A");
            Assert.Equal(new[] { "CallAppMain\n" + typeof(EffectManager).Name + "\nUpdateEffectView\n\"Head\"" }, m_Calls);

            m_Calls.Clear();
            Key("LeftAlt+B");
            Assert.Equal(new[] { "CallAppMain\n" + typeof(ExpressionManager).Name + "\nUpdateDefaultExpView\n\"smile\"" }, m_Calls);
            Assert.Equal(100, face.GetBlendShapeWeight(1));
            Assert.Equal(0, face.GetBlendShapeWeight(0));

            Key("LeftAlt+B");
            Assert.Equal(2, m_Calls.Count);
            Assert.Equal(0, face.GetBlendShapeWeight(1));
        }

        // Job J37: set, save and reload hotkeys. No code of the project sets a hotkey (the hotkey panel is not in the
        // sources, so neither is a check for a key already bound); what exists is the store: the hotkeys are saved with
        // HotKeyData.Instance2Json and reloaded with HotKeyData.Json2Instance, which the menu asks the view to run
        // (className "HotKeyData"). The running HotKeyManager takes the reloaded keys without a new Init.
        [Fact]
        public void SavedHotKeysTakeEffectWhenReloaded()
        {
            TestData.NewDataPath();
            StartView();
            Key("LeftControl+A");
            Assert.Empty(m_Calls);

            HotKeyData.data.mainKey = MainKeyType.Ctrl.ToString();
            HotKeyData.data.keysListener.Add("a");
            HotKeyData.data.models.Add(new ModelHotKey { keycode1 = (int)VirtualKey.VK_CONTROL, keycode2 = 'A', type = HotKeyType.Effect.ToString(), mapId = "LeftHand" });
            HotKeyData.Instance2Json();
            HotKeyData.Json2Instance();

            Assert.Equal("Ctrl", HotKeyData.data.mainKey);
            Key("LeftAlt+A");
            Assert.Empty(m_Calls);
            Key("RightControl+A");
            Assert.Equal(new[] { "CallAppMain\n" + typeof(EffectManager).Name + "\nUpdateEffectView\n\"LeftHand\"" }, m_Calls);
        }

        // ---- the view ----

        // What the view has when StartUp reaches the hotkeys: the stores it loaded (the common expressions, the scene cache
        // with a default role shown), the scene's ProcessSender and HotKeyManager; then HotKeyManager's Init. The default
        // role is built here as RoleManager.ActiveDefaultByIndex leaves it: a DefaultRoleDrive over a face mesh with the
        // expressions' blend shapes.
        SkinnedMeshRenderer StartView()
        {
            File.WriteAllText(Path.Combine(FilePath.DataPath, "ExpressionSet.json"), "{\"exps\": [{\"id\": \"angry\"}, {\"id\": \"smile\"}]}");
            ExpressionManager.init();
            ModelEffectData.Json2Instance();
            SceneData.Json2Instance();
            Config.GlobalOtherConfig.IsSplit = false;
            new GameObject("ProcessSender").AddComponent<CdMsg.ProcessSender>();
            // The user has the view's window in front (an earlier test may have minimised it).
            WindowsTools.SetWindowForeground(WindowsTools.ThisWnd, false);

            var role = new GameObject("girl");
            role.AddComponent<DefaultRoleDrive>();
            var mesh = new Mesh();
            mesh.vertices = new Vector3[1];
            mesh.AddBlendShapeFrame("angry", 100, new Vector3[1], null, null);
            mesh.AddBlendShapeFrame("smile", 100, new Vector3[1], null, null);
            var face = new GameObject("face").AddComponent<SkinnedMeshRenderer>();
            face.sharedMesh = mesh;
            face.transform.SetParent(role.transform);
            RoleManager.roleCurrent = role;
            RoleManager.SetSceneCacheData(TabIndex.Tab_Default, RoleType.Default, "girl", "3");

            new GameObject("HotKeyManager").AddComponent<HotKeyManager>();
            HotKeyManager.GetInstance().Init();
            Engine.Frame();
            CdMsg.ProcessSender.Instance.OnSendMsg += (msg, source) => m_Calls.Add(Short(msg));
            return face;
        }

        // A call with its parameter's value only: "CallAppMain\nEffectManager\nUpdateEffectView\n\"Head\"".
        static string Short(string call)
        {
            int p = call.IndexOf("[{");
            if (p < 0) return call;
            var value = Newtonsoft.Json.Linq.JArray.Parse(call.Substring(p))[0]["StringValue"];
            return call.Substring(0, p) + Newtonsoft.Json.JsonConvert.SerializeObject(value);
        }

        // The Player's `key` command: its keys go down (Windows' keyboard, then Unity's) for one frame, then up for one.
        static void Key(string keys)
        {
            Player.Program.Run("key " + keys);
            Engine.Frame();
            Player.Program.ReleaseKeys();
            Engine.Frame();
        }
    }
}
