using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using AppMain;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PelsaNia;
using PureMVC.Patterns;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // The face drives in the view, as the program joins them: RoleManager loads a Live2D or VRM role and adds its
    // drive, the view's PelsaNiaHandler (started as AppMain.StartUp starts it, after the menu's start-up) gives the face
    // from the capture stand-in's FACE_CAPTURE_FRAMES; expression mapping, hand-drawn expressions and the expression and
    // motion buttons through their views and managers. Cross-process calls are captured and then received by calling
    // the named method, as the receiver will.
    public class DrivesTests : IClassFixture<ServerStandIn>, IDisposable
    {
        readonly ServerStandIn m_Server;
        readonly List<string> m_Calls = new List<string>();
        readonly Action<RoleType> m_RoleTypeChanged = RoleManager.OnRoleTypeChanged;
        public DrivesTests(ServerStandIn server)
        {
            m_Server = server;
        }

        void OnSendMsg(string msg, CdMsg.MsgSource source) => m_Calls.Add(msg);

        public void Dispose()
        {
            if (CdMsg.ProcessSender.Instance != null) CdMsg.ProcessSender.Instance.OnSendMsg -= OnSendMsg;
            Environment.SetEnvironmentVariable("FACE_CAPTURE_FRAMES", null);
            RoleManager.DestroyCurRole();
            RoleManager.OnRoleTypeChanged = m_RoleTypeChanged;
            DefaultRoles.Set("波兔", null);
            VRMRoleData.editingIndex = -1;
            ActionManager.clips3d.Clear();
            ActionManager.clips3dIcon.Clear();
            MenuStartTests.End();
        }

        // Job: face frames drive a Live2D model: its mouth opens, its left eye closes and its head turns as the face does.
        [Fact]
        public void FaceFramesDriveALive2DModel()
        {
            PelsaNiaHandler handler = StartCapture("yaw=0.4 jawOpen=0.8 eyeBlinkLeft=1", "yaw=0.4 jawOpen=0.9 eyeBlinkLeft=1");
            AddLive2DRole();
            RoleManager.ActiveLive2D(0);
            Frames(60);
            Assert.Equal((int)RoleType.Live2D, SceneData.data.cache.roleType);
            Assert.True(Param("ParamMouthOpenY").Value > 0.5f);
            Assert.True(Param("ParamEyeLOpen").Value < 0.1f);
            Assert.Equal(Mathf.Rad2Deg * handler.CurExtendData.extend_exps[0], Param("ParamAngleX").Value, 3);
            Assert.True(Param("ParamAngleX").Value > 15);
        }

        // Job: face frames drive a VRM model: with no mapping of its own, its preset clips (A, Blink_L) move its blend shapes.
        [Fact]
        public void FaceFramesDriveAVrmModelsBlendShapes()
        {
            StartCapture("jawOpen=0.8 eyeBlinkLeft=1", "jawOpen=0.9 eyeBlinkLeft=1");
            AddVrmRole(0);
            RoleManager.ActiveVRM(0, false);
            Frames(60);
            Assert.NotNull(RoleManager.roleCurrent.GetComponent<vrmDrive>());
            SkinnedMeshRenderer face = RoleManager.roleCurrent.GetComponentInChildren<SkinnedMeshRenderer>();
            Assert.True(face.GetBlendShapeWeight(0) > 50);
            Assert.True(face.GetBlendShapeWeight(1) > 90);
        }

        // A VRM model without preset clips: face frames take the drive's fallback, which sets the model up once, so its
        // scale stays as the first frame left it.
        [Fact]
        public void AVrmModelWithoutPresetClipsKeepsItsScale()
        {
            StartCapture("jawOpen=0.8");
            AddVrmRole(0, clips: false);
            RoleManager.ActiveVRM(0, false);
            Frames(5);
            Vector3 scale = RoleManager.roleCurrent.transform.localScale;
            Frames(30);
            Assert.Equal(scale, RoleManager.roleCurrent.transform.localScale);
        }

        // Job: map expressions: the mapping panel opens the role beside the reference model; in mapping mode the face does
        // not drive the role; jawOpen is mapped onto Fcl_MTH_A, the preview drives the role with the edited mapping, and
        // Save keeps it in the role and leaves the mapping.
        [Fact]
        public void MapsAFaceExpressionOntoAVrmBlendShape()
        {
            StartCapture("jawOpen=0.9", "jawOpen=0.9");
            AddVrmRole(53);
            DefaultRoles.Set("波兔", new GameObject("波兔"));
            PanelExpMappingView view = MappingView();
            Facade.Instance.RegisterMediator(new PanelExpMappingMediator(view.gameObject));
            VRMRoleData.editingIndex = 0;
            try { Facade.Instance.SendNotification("show_ExpMapping", true); }
            finally { Facade.Instance.RemoveMediator(PanelExpMappingMediator.NAME); }

            GameObject reference = GameObject.Find("波兔(Clone)");
            Assert.NotNull(reference);
            Frames(30);
            SkinnedMeshRenderer face = RoleManager.roleCurrent.GetComponentInChildren<SkinnedMeshRenderer>();
            Assert.Equal(0, face.GetBlendShapeWeight(0));

            Rows<ExpMapperObj>(view.expTemplate)[(int)VCFExpressionIndex.jawOpen].btnSetting.onClick.Invoke();
            Rows<ExpMapperObjPool>(view.poolTemplate)[0].btnSetting.onClick.Invoke();
            Assert.Equal("Fcl_MTH_A", Rows<ExpMapperObjSel>(view.selTemplate).Single().textExp.text);
            Assert.False(view.completed);
            view.tgPreview.isOn = true;
            Assert.False(reference.activeSelf);
            Frames(30);
            Assert.True(face.GetBlendShapeWeight(0) > 80);

            view.btnSave.onClick.Invoke();
            Assert.False(view.gameObject.activeSelf);
            Assert.StartsWith("CallAppMain\nRoleExpManager\nExitExpMapping\n", m_Calls.Last());
            Assert.False(RoleManager.roleCurrent.GetComponent<vrmDrive>().isMapping);
            VRMRoleData.Json2Instance();
            Assert.Equal("Fcl_MTH_A", VRMRoleData.data.roles[0].runtimeConfigInfo.bsMapper[(int)VCFExpressionIndex.jawOpen].mapMetas.Single().bsName);
        }

        // Error case: a mapping with no expression chosen. The panel of a model with no mapping slots chooses none, so a
        // blend shape's setting button maps nothing and the panel closes without asking. A Live2D model in mapping mode
        // with no expression chosen stays at its defaults whatever the face does; a chosen one shows at its maximum, and
        // leaving the mapping gives the model back to the face.
        [Fact]
        public void MappingWithNoExpressionChosen()
        {
            StartCapture("jawOpen=0.9", "jawOpen=0.9");
            AddVrmRole(0);
            PanelExpMappingView view = MappingView();
            VRMRoleData.editingIndex = 0;
            view.Init();
            Assert.Equal("", view.textCurExp.text);
            Rows<ExpMapperObjPool>(view.poolTemplate)[0].btnSetting.onClick.Invoke();
            Assert.Empty(Rows<ExpMapperObjSel>(view.selTemplate));
            Assert.True(view.completed);
            view.btnExit.onClick.Invoke();
            Assert.False(view.gameObject.activeSelf);
            Assert.StartsWith("CallAppMain\nRoleExpManager\nExitExpMapping\n", m_Calls.Last());

            AddLive2DRole();
            RoleExpManager.ActiveExpMapping(0, RoleType.Live2D.ToString());
            Frames(30);
            Assert.Equal(0, Param("ParamMouthOpenY").Value);
            RoleExpManager.PlayExpRole(2);
            Frames(2);
            Assert.Equal(1f, Param("ParamMouthOpenY").Value);
            RoleExpManager.ExitExpMapping();
            Frames(2);
            Assert.True(Param("ParamMouthOpenY").Value > 1);
        }

        // Calls that the receiver matches by the sender's types: Ctrl+1 on a Live2D role tells the expression list its index
        // (a number for UpdateL2dExpView's text), and the mapping panel's preview of a blend shape picks the overload of its
        // class (RoleExpManager.PlayExpRole(BsQudongElement)), which shows it on the VRM role.
        [Fact]
        public void TheReceiverMatchesCallsByTheSendersTypes()
        {
            StartCapture();
            var refused = new List<string>();
            Action<string, LogType> onLog = (text, type) => { if (text.StartsWith("ProcessReceiver")) refused.Add(text); };
            Debug.Logged += onLog;
            try
            {
                AddLive2DRole();
                RoleManager.ActiveLive2D(0);
                Frames(5);
                HotKeyManager.GetInstance().ActiveNumHotKey(HotKeyManager.ctrlKey, 1);
                AddVrmRole(0);
                DefaultRoles.Set("波兔", new GameObject("波兔"));
                PanelExpMappingView view = MappingView();
                VRMRoleData.editingIndex = 0;
                view.Init();
                Rows<ExpMapperObjPool>(view.poolTemplate)[0].btnPreivew.onClick.Invoke();
                Frames(30);
            }
            finally { Debug.Logged -= onLog; }
            Assert.Empty(refused);
            Assert.Equal(100, RoleManager.roleCurrent.GetComponentInChildren<SkinnedMeshRenderer>().GetBlendShapeWeight(0));
        }

        // Job: make a custom (hand-drawn) expression: a new expression of the shown PSD role is renamed and hidden from the
        // live settings in the editor and saved; a click on its row plays it on the role (its node shows), a second takes
        // it off.
        [Fact]
        public void MakesAndPlaysAHandDrawnExpression()
        {
            StartCapture();
            CustomRoleData.Json2Instance();
            var role = new CustomRole("psd", "psd-1", RoleType.Custom) { id = "psd-1" };
            role.shouhuiExps.Add(new ShouhuiExp(role.id, "exp/smile", role.modelAddress) { name = "表情1" });
            CustomRoleData.data.roles.Add(role);
            CustomRoleData.Instance2Json();
            Directory.CreateDirectory(role.GetDir());
            File.WriteAllText(role.fbx, "");
            RoleManager.ActiveCustom(role.id);

            var go = new GameObject("Panel_editexp");
            go.SetActive(false);
            var view = go.AddComponent<PanelEditExpView>();
            view.itemTemplate = new GameObject("item").AddComponent<Toggle>();
            view.itemTemplate.transform.SetParent(go.transform);
            new GameObject("name").AddComponent<InputField>().transform.SetParent(view.itemTemplate.transform);
            view.btnSave = new GameObject("btnSave").AddComponent<Button>();
            view.btnExit = new GameObject("btnExit").AddComponent<Button>();
            Facade.Instance.RegisterMediator(new PanelEditExpMediator(go));
            try
            {
                Facade.Instance.SendNotification(MessageList.show_editexp, true);
                Toggle row = Rows<Toggle>(view.itemTemplate).Single();
                InputField name = row.GetComponentInChildren<InputField>();
                Assert.Equal("表情1", name.text);
                name.onEndEdit.Invoke("微笑");
                row.isOn = false;
                Assert.False(view.completed);
                view.btnSave.onClick.Invoke();
                Assert.False(go.activeSelf);
                Engine.Frame();

                go.SetActive(true);
                EventListener.Get(Rows<Toggle>(view.itemTemplate).Single().gameObject).onLeftClick(null);
            }
            finally { Facade.Instance.RemoveMediator(PanelEditExpMediator.NAME); }
            CustomRoleData.Json2Instance();
            ShouhuiExp saved = CustomRoleData.data.FindRole(role.id).shouhuiExps.Single();
            Assert.Equal("微笑", saved.name);
            Assert.False(saved.isShow);

            Assert.Contains(m_Calls, c => c.StartsWith("CallAppMain\nRoleExpManager\nPlayNumExp\n"));
            Transform smile = RoleManager.roleCurrent.transform.Find(saved.GetExpPathInModel());
            Assert.True(smile.gameObject.activeSelf);
            ExpressionManager.GetInstance().PlayShouhuiExp(saved.id);
            Assert.False(smile.gameObject.activeSelf);
        }

        // Job: play a Live2D model's expression and motion from their buttons: special expression 1 (from the model's pose
        // file) turns its parameter on, a second press off; motion 1 (from its motions folder) plays, a second press stops it.
        [Fact]
        public void PlaysALive2DExpressionAndMotionFromTheirButtons()
        {
            StartCapture("jawOpen=0.5", "jawOpen=0.5");
            AddLive2DRole();
            RoleManager.ActiveLive2D(0);
            Frames(5);
            Assert.Equal("ParamSmile", Live2DRoleData.data.roles[0].specialPosesSet.Single().poseName);

            RoleExpManager.PlayL2dSpeExp(1);
            Frames(60);
            Assert.Equal(1f, Param("ParamSmile").Value);
            RoleExpManager.PlayNumExp(1);
            Frames(60);
            Assert.Equal(0f, Param("ParamSmile").Value);

            Animation anim = RoleManager.roleCurrent.GetComponentInChildren<Animation>();
            ActionManager.PlayL2dSpeAction(1);
            Assert.True(anim.IsPlaying("action"));
            ActionManager.PlayL2dSpeAction(1);
            Assert.False(anim.isPlaying);
        }

        // Job: play a 3D model's motion from its button: the motion takes the body from the capture, a second press gives
        // it back.
        [Fact]
        public void PlaysA3DMotionFromItsButton()
        {
            PelsaNiaHandler handler = StartCapture();
            AddVrmRole(0);
            RoleManager.ActiveVRM(0, false);
            Frames(5);
            InitActions();
            Assert.True(handler.DriveBody);
            ActionManager.PlayAction3D("1");
            Assert.False(handler.DriveBody);
            Assert.True(RoleManager.roleCurrent.GetComponent<Animator>().enabled);
            ActionManager.PlayAction3D("1");
            Assert.True(handler.DriveBody);
            ActionManager.Release();
        }

        // ---- the view's capture and roles ----

        // The menu's start into LiveToolUI, whose AppMain starts the view's PelsaNiaHandler; the camera's frames are set
        // before, the cross-process calls are heard from the start on.
        PelsaNiaHandler StartCapture(params string[] frames)
        {
            MenuStartTests.Start(m_Server, dir =>
            {
                if (frames.Length == 0) return;
                File.WriteAllLines(Path.Combine(dir, "frames.txt"), frames);
                Environment.SetEnvironmentVariable("FACE_CAPTURE_FRAMES", Path.Combine(dir, "frames.txt"));
            });
            CdMsg.ProcessSender.Instance.OnSendMsg += OnSendMsg;
            MenuStartTests.Until(() => MenuStartTests.Loaded.Contains("LiveToolUI"));
            Engine.Frame();
            return PelsaNiaHandler.GetInstance();
        }

        static void Frames(int n)
        {
            for (int i = 0; i < n; i++) { Engine.Frame(); System.Threading.Thread.Sleep(5); }
        }

        // A Live2D model folder: the model3.json with its moc and display info (parameters), a motion and a pose file; the
        // role's config lists the parameters.
        static Live2DRole AddLive2DRole()
        {
            Live2DRoleData.Json2Instance();
            var role = new Live2DRole { id = "l2d-1", name = "hiyori", modelAddress = "l2d-1" };
            string dir = role.GetDir();
            Directory.CreateDirectory(Path.Combine(dir, "motions"));
            File.WriteAllBytes(Path.Combine(dir, "hiyori.moc3"), Encoding.ASCII.GetBytes("MOC3"));
            File.WriteAllText(Path.Combine(dir, "hiyori.cdi3.json"),
                "{\"Version\":3,\"Parameters\":[{\"Id\":\"ParamAngleX\"},{\"Id\":\"ParamEyeLOpen\"},{\"Id\":\"ParamMouthOpenY\"},{\"Id\":\"ParamSmile\"}]}");
            File.WriteAllText(Path.Combine(dir, "hiyori.model3.json"),
                "{\"Version\":3,\"FileReferences\":{\"Moc\":\"hiyori.moc3\",\"DisplayInfo\":\"hiyori.cdi3.json\"}}");
            File.WriteAllText(Path.Combine(dir, "motions", "wave.motion3.json"),
                "{\"Version\":3,\"Meta\":{\"Duration\":1,\"Fps\":30,\"Loop\":true},\"Curves\":[{\"Target\":\"Parameter\",\"Id\":\"ParamAngleX\",\"Segments\":[0,0,0,1,30]}]}");
            File.WriteAllText(Path.Combine(dir, "pose.txt"), "set_special_pose_param x 'ParamSmile' 0 1\n");
            role.json = Path.Combine(dir, "hiyori.model3.json");
            role.motions = Path.Combine(dir, "motions");
            role.specialPose = Path.Combine(dir, "pose.txt");
            string[] ids = { "ParamAngleX", "ParamEyeLOpen", "ParamMouthOpenY", "ParamSmile" };
            for (int i = 0; i < ids.Length; i++)
                role.runtimeConfigInfo.bsInfo.Add(new BsQudongElement { bs_name = ids[i], bs_show_name = ids[i], index = i, max_v = 1 });
            Live2DRoleData.data.roles.Add(role);
            Live2DRoleData.Instance2Json();
            return role;
        }

        static Live2D.Cubism.Core.CubismParameter Param(string id) =>
            RoleManager.roleCurrent.GetComponentInChildren<live2Ddrive>().Parameters.First(p => p.Id == id);

        // A VRM role from a small GLB: hips, spine and head bones, a face mesh with the blend shapes Fcl_MTH_A and
        // Fcl_EYE_Close_L, the preset clips A and Blink_L (unless `clips` is false); its config lists both shapes and has
        // `slots` empty mapping slots.
        static VRMRole AddVrmRole(int slots, bool clips = true)
        {
            VRMRoleData.Json2Instance();
            var role = new VRMRole { id = "vrm-1", name = "tester", modelAddress = "vrm-1" };
            Directory.CreateDirectory(role.GetDir());
            role.vrm = Path.Combine(role.GetDir(), "model.vrm");
            File.WriteAllBytes(role.vrm, Glb(clips));
            string[] shapes = { "Fcl_MTH_A", "Fcl_EYE_Close_L" };
            for (int i = 0; i < shapes.Length; i++)
                role.runtimeConfigInfo.bsInfo.Add(new BsQudongElement { bs_name = shapes[i], bs_show_name = shapes[i], index = i, idx_bs_in_mesh = i, max_v = 1 });
            for (int i = 0; i < slots; i++)
                role.runtimeConfigInfo.bsMapper.Add(new BSMapperList { index = i });
            VRMRoleData.data.roles.Add(role);
            VRMRoleData.Instance2Json();
            return role;
        }

        static byte[] Glb(bool clips)
        {
            var bin = new List<byte>();
            void Vec3s(params float[] v) { foreach (float f in v) bin.AddRange(BitConverter.GetBytes(f)); }
            Vec3s(0, 0, 0, 1, 0, 0, 0, 1, 0);        // positions
            Vec3s(0, -0.5f, 0, 0, 0, 0, 0, 0, 0);    // Fcl_MTH_A
            Vec3s(0, 0, 0, 0, 0, 0, 0, -0.2f, 0);    // Fcl_EYE_Close_L
            JArray Views() => new JArray(Enumerable.Range(0, 3).Select(i => new JObject { ["buffer"] = 0, ["byteOffset"] = 36 * i, ["byteLength"] = 36 }));
            JArray Accessors() => new JArray(Enumerable.Range(0, 3).Select(i => new JObject { ["bufferView"] = i, ["componentType"] = 5126, ["count"] = 3, ["type"] = "VEC3" }));
            JObject Bind(string name, string preset, int index) => JObject.Parse("{\"name\":\"" + name + "\",\"presetName\":\"" + preset + "\",\"binds\":[{\"mesh\":0,\"index\":" + index + ",\"weight\":100}]}");
            var gltf = new JObject
            {
                ["asset"] = new JObject { ["version"] = "2.0" },
                ["buffers"] = new JArray(new JObject { ["byteLength"] = bin.Count }),
                ["bufferViews"] = Views(),
                ["accessors"] = Accessors(),
                ["meshes"] = JArray.Parse("[{\"primitives\":[{\"attributes\":{\"POSITION\":0},\"targets\":[{\"POSITION\":1},{\"POSITION\":2}]}],\"extras\":{\"targetNames\":[\"Fcl_MTH_A\",\"Fcl_EYE_Close_L\"]}}]"),
                ["nodes"] = JArray.Parse("[{\"name\":\"Hips\",\"translation\":[0,1,0],\"children\":[1]},{\"name\":\"Spine\",\"translation\":[0,0.3,0],\"children\":[2]},{\"name\":\"Head\",\"translation\":[0,0.4,0]},{\"name\":\"Face\",\"mesh\":0}]"),
                ["scenes"] = JArray.Parse("[{\"nodes\":[0,3]}]"),
                ["scene"] = 0,
                ["extensions"] = new JObject
                {
                    ["VRM"] = new JObject
                    {
                        ["meta"] = new JObject { ["title"] = "Tester" },
                        ["humanoid"] = JObject.Parse("{\"humanBones\":[{\"bone\":\"hips\",\"node\":0},{\"bone\":\"spine\",\"node\":1},{\"bone\":\"head\",\"node\":2}]}"),
                        ["blendShapeMaster"] = new JObject { ["blendShapeGroups"] = clips ? new JArray(Bind("A", "a", 0), Bind("Blink_L", "blink_l", 1)) : new JArray() },
                    },
                },
            };
            byte[] json = Encoding.UTF8.GetBytes(gltf.ToString(Formatting.None));
            json = json.Concat(Enumerable.Repeat((byte)' ', (4 - json.Length % 4) % 4)).ToArray();
            var glb = new List<byte>();
            void U32(int v) => glb.AddRange(BitConverter.GetBytes((uint)v));
            U32(0x46546C67); U32(2); U32(12 + 8 + json.Length + 8 + bin.Count);
            U32(json.Length); U32(0x4E4F534A); glb.AddRange(json);
            U32(bin.Count); U32(0x004E4942); glb.AddRange(bin);
            return glb.ToArray();
        }

        // The expression-mapping panel, each row template under a list of its own.
        static PanelExpMappingView MappingView()
        {
            var go = new GameObject("Panel_ExpMapping");
            go.SetActive(false);
            var view = go.AddComponent<PanelExpMappingView>();
            view.btnExit = new GameObject("btnExit").AddComponent<Button>();
            view.btnSave = new GameObject("btnSave").AddComponent<Button>();
            view.tgPreview = new GameObject("tgPreview").AddComponent<Toggle>();
            view.textCurExp = new GameObject("textCurExp").AddComponent<Text>();
            view.expTemplate = Template<ExpMapperObj>(go, "exp");
            view.expTemplate.textExp = Child<Text>(view.expTemplate, "textExp");
            view.expTemplate.btnSetting = Child<Button>(view.expTemplate, "btnSetting");
            view.expTemplate.btnPreivew = Child<Button>(view.expTemplate, "btnPreivew");
            view.poolTemplate = Template<ExpMapperObjPool>(go, "pool");
            view.poolTemplate.textExp = Child<Text>(view.poolTemplate, "textExp");
            view.poolTemplate.btnSetting = Child<Button>(view.poolTemplate, "btnSetting");
            view.poolTemplate.btnPreivew = Child<Button>(view.poolTemplate, "btnPreivew");
            view.selTemplate = Template<ExpMapperObjSel>(go, "sel");
            view.selTemplate.textExp = Child<Text>(view.selTemplate, "textExp");
            view.selTemplate.inputMin = Child<InputField>(view.selTemplate, "inputMin");
            view.selTemplate.inputMax = Child<InputField>(view.selTemplate, "inputMax");
            view.selTemplate.btnPreivew = Child<Button>(view.selTemplate, "btnPreivew");
            view.selTemplate.btnDelete = Child<Button>(view.selTemplate, "btnDelete");
            go.SetActive(true);
            return view;
        }

        static T Template<T>(GameObject panel, string list) where T : Component
        {
            var content = new GameObject(list);
            content.transform.SetParent(panel.transform);
            var row = new GameObject("row").AddComponent<T>();
            row.transform.SetParent(content.transform);
            return row;
        }

        static T Child<T>(Component parent, string name) where T : Component
        {
            var c = new GameObject(name).AddComponent<T>();
            c.transform.SetParent(parent.transform);
            return c;
        }

        // The rows made from a template (the template itself is hidden).
        static T[] Rows<T>(Component template) where T : Component =>
            template.transform.parent.GetComponentsInChildren<T>().Where(r => r.transform.parent == template.transform.parent).ToArray();

        // The motions AppMain's ActionManager.init found in the packaged 3D motion bundles (each holds its icon); the
        // engine stand-in's bundles hold no animation clips, so the clips they would give are added.
        static void InitActions()
        {
            Assert.Equal(ActionManager.actionNames.Length, ActionManager.clips3dIcon.Count);
            foreach (string name in ActionManager.actionNames) ActionManager.clips3d.Add(new AnimationClip { name = name });
        }

        // RoleManager's loaded default roles (the reference model "波兔" comes from a packaged bundle).
        sealed class DefaultRoles : RoleManager
        {
            internal static void Set(string name, UnityEngine.Object role)
            {
                if (role == null) defaultRoles.Remove(name);
                else defaultRoles[name] = role;
            }
        }
    }
}
