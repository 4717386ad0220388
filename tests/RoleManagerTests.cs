using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using AppMain;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // Roles through RoleManager and the parts of the view it works with (the camera's ViewInteractive, the
    // talking-head canvas and TalkingHeadHandler, lip sync), built as AppMain.StartUp builds them. The models are made
    // here: .vrm files (GLB with the VRM extension), Live2D folders (model3.json, moc3, physics3.json), PNG portraits,
    // and the default 3D roles' bundles (a zip file holding model.prefab, in the form of the Player's table). The cross-process
    // calls are captured from ProcessSender.OnSendMsg; without the menu's start (no receiver) the test then calls the
    // receiving method, as the receiver will.
    public class RoleManagerTests : RoleView
    {
        // Job: restore the last or the default avatar. A first run's scene cache names default role "2" (downloadId 2,
        // a downloaded 3D role whose bundle holds its prefab); a saved cache naming a VRM model brings that model back.
        [Fact]
        public void RestoresTheDefaultOrTheSavedRole()
        {
            StartView();
            RoleManager.ReActiveCurRole();
            Assert.Equal("rin(Clone)", RoleManager.roleCurrent.name);
            Assert.NotNull(RoleManager.roleCurrent.transform.Find("Body"));
            Assert.Equal("rin", RoleManager.CurRole.name);

            AddVrm("vrm-a", "Alice");
            SceneData.data.cache = new SceneCache { roleType = (int)RoleType.VRM, roleIndex = "vrm-a", tabIndex = (int)TabIndex.Tab_VRM };
            SceneData.Instance2Json();
            SceneData.Json2Instance();
            RoleManager.ReActiveCurRole();
            Assert.Equal("Alice", RoleManager.roleCurrent.name);
            Assert.NotNull(RoleManager.roleCurrent.GetComponent<vrmDrive>());
            Assert.Equal("vrm-a", RoleManager.CurRole.id);
            Assert.Equal("vrm-a", SceneData.data.cache.roleIndex);
        }

        // Job: switch among two roles of each kind the lists offer: default 3D, VRM, Live2D, talking head. Each switch
        // replaces the shown model and saves the choice in the scene cache.
        [Fact]
        public void SwitchesAmongTwoRolesOfEachKind()
        {
            StartView();
            AddVrm("vrm-a", "Alice");
            AddVrm("vrm-b", "Bella");
            AddLive2D("l2d-a", "Hiyori");
            AddLive2D("l2d-b", "Mark");
            string[] portraits = { Portrait("p1.png", 16), Portrait("p2.png", 24) };

            var seen = new List<GameObject>();
            void Shows(string name, RoleType type, string index)
            {
                Assert.Equal(name, RoleManager.roleCurrent.name);
                Assert.Equal((int)type, SceneData.data.cache.roleType);
                Assert.Equal(index, SceneData.data.cache.roleIndex);
                Assert.All(seen, old => Assert.True(old == null, "the previous model is destroyed"));
                seen.Add(RoleManager.roleCurrent);
            }
            RoleManager.ActiveDefault(1); Shows("mei(Clone)", RoleType.Default, "1");
            RoleManager.ActiveDefault(2); Shows("rin(Clone)", RoleType.Default, "2");
            RoleManager.ActiveRole((int)RoleType.VRM, "vrm-a", (int)TabIndex.Tab_VRM); Shows("Alice", RoleType.VRM, "vrm-a");
            RoleManager.ActiveRole((int)RoleType.VRM, "vrm-b", (int)TabIndex.Tab_VRM); Shows("Bella", RoleType.VRM, "vrm-b");
            RoleManager.ActiveRole((int)RoleType.Live2D, "l2d-a", (int)TabIndex.Tab_Live2D); Shows("Live2D", RoleType.Live2D, "l2d-a");
            Assert.Equal("Hiyori", RoleManager.roleCurrent.transform.GetChild(0).name);
            RoleManager.ActiveRole((int)RoleType.Live2D, "l2d-b", (int)TabIndex.Tab_Live2D); Shows("Live2D", RoleType.Live2D, "l2d-b");
            Assert.Equal("Mark", RoleManager.roleCurrent.transform.GetChild(0).name);

            // Talking heads: the portrait row sends ActiveTalkingHead; the view shows the portrait on the talking-head canvas.
            for (int i = 0; i < 2; i++)
            {
                var item = NewView<PanelTalkingHeadItem>("item" + i);
                item.SetIcon(portraits[i], "head-" + i);
                item.ActiveRole();
                string[] args = Args(m_Calls.Last(c => c.Contains("\nActiveTalkingHead\n")), "StringValue");
                Assert.Equal(new[] { "head-" + i, portraits[i] }, args);
                RoleManager.ActiveTalkingHead(args[0], args[1]);
                Shows("TalkingHeadRoleItem(Clone)", RoleType.TALKINGHEAD, "head-" + i);
                Assert.Equal("Canvas-TalkingHead", RoleManager.roleCurrent.transform.parent.name);
                Assert.Equal(16 + 8 * i, RoleManager.roleCurrent.GetComponentInChildren<TalkHeadRawImg>().texture.width);
            }
        }

        // Job: a model folder that lacks its model file: the loader refuses it, nothing is shown and the cache names no role.
        [Fact]
        public void ARoleFolderWithoutItsModelFileShowsNothing()
        {
            StartView();
            var role = new CustomRole("psd", "psd-1", RoleType.Custom) { id = "psd-1", modelAddress = "psd-1" };
            CustomRoleData.data.roles.Add(role);
            CustomRoleData.Instance2Json();
            Directory.CreateDirectory(role.GetDir());
            File.WriteAllBytes(role.facetex, new Texture2D(4, 4).EncodeToPNG());
            AddVrm("vrm-a", "Alice");
            RoleManager.ActiveRole((int)RoleType.VRM, "vrm-a", (int)TabIndex.Tab_VRM);
            GameObject shown = RoleManager.roleCurrent;

            RoleManager.ActiveRole((int)RoleType.Custom, "psd-1", (int)TabIndex.Tab_Custom);
            Assert.True(RoleManager.roleCurrent == null, "nothing is shown");
            Assert.True(shown == null, "the previous model is destroyed");
            Assert.Equal("psd-1", RoleManager.CurRole.id);
            Assert.Equal((int)RoleType.Null, SceneData.data.cache.roleType);
            Assert.Equal("", SceneData.data.cache.roleIndex);
        }

        // Job: copy and paste the framing. Nothing copied: pasting onto a 3D model is refused (PasteFailMessage); a 3D
        // framing pastes onto another 3D model but not onto a Live2D one.
        [Fact]
        public void CopiesAndPastesTheFramingBetweenModelsOfOneKind()
        {
            StartView();
            AddVrm("vrm-a", "Alice");
            AddVrm("vrm-b", "Bella");
            AddLive2D("l2d-a", "Hiyori");
            const string fail = "Call\nPanelWindowView\nPasteFailMessage\n";
            RoleManager.ActiveRole((int)RoleType.VRM, "vrm-a", (int)TabIndex.Tab_VRM);
            Frames(2);

            RoleManager.PasteRolePlayerPos();
            Assert.Single(m_Calls, c => c == fail);

            m_View.vCam.transform.position = new Vector3(1, 2, 3);
            m_View.vOrtSize = 2.5f;
            RoleManager.CopyRolePlayerPos();
            RoleManager.ActiveRole((int)RoleType.VRM, "vrm-b", (int)TabIndex.Tab_VRM);
            Frames(2);
            Assert.NotEqual(new Vector3(1, 2, 3), m_View.vCam.transform.position);
            RoleManager.PasteRolePlayerPos();
            Assert.Equal(new Vector3(1, 2, 3), m_View.vCam.transform.position);
            Assert.Equal(new Vector3(1, 2, 3), m_View.transform.position);
            Assert.Equal(2.5f, m_View.vOrtSize);

            RoleManager.ActiveRole((int)RoleType.Live2D, "l2d-a", (int)TabIndex.Tab_Live2D);
            Frames(2);
            Vector3 live2D = m_View.vCam.transform.position;
            RoleManager.PasteRolePlayerPos();
            Assert.Equal(2, m_Calls.Count(c => c == fail));
            Assert.Equal(live2D, m_View.vCam.transform.position);
        }

        // Job: Live2D physics strength and face calibration: the panels' sliders send each change to the view, which
        // applies it to the model; closing the panels saves it, and the saved values are applied when the model is shown.
        [Fact]
        public void Live2DPhysicsAndCalibrationAreAppliedAndSaved()
        {
            StartView();
            AddLive2D("l2d-a", "Hiyori");
            Live2DRoleData.data.roles[0].usePhysics = true;
            Live2DRoleData.data.roles[0].physics = 1f;
            Live2DRoleData.Instance2Json();
            RoleManager.ActiveRole((int)RoleType.Live2D, "l2d-a", (int)TabIndex.Tab_Live2D);
            Transform model = RoleManager.roleCurrent.transform.GetChild(0);
            var physicsController = model.GetComponent<Live2D.Cubism.Framework.Physics.CubismPhysicsController>();
            Assert.Equal(1f, physicsController.customScale);

            Live2DRoleData.editingIndex = 0;
            var physicsView = NewPanel<Live2DPhysicsView>("Panel_physics");
            physicsView.slider.slider.value = 40;
            string physics = Args(m_Calls.Last(c => c.Contains("\nLive2DPhysicsApply\n")), "FloatValue")[0];
            Assert.Equal(0.4f, float.Parse(physics));
            RoleManager.Live2DPhysicsApply(float.Parse(physics));
            Assert.Equal(0.4f, physicsController.customScale);

            var calibrationView = NewPanel<Live2DModelCalibrationView>("Panel_calibration");
            calibrationView.eyeLeft.slider.value = 30;
            string call = m_Calls.Last(c => c.Contains("\nLive2DCalibrateModel\n"));
            var settings = JsonUtility.FromJson<DriveSettings>((string)JArray.Parse(call.Split('\n')[3])[0]["objectValue"]["JsonValue"]);
            RoleManager.Live2DCalibrateModel(settings);
            Assert.Equal(0.3f, model.GetComponent<live2Ddrive>().eyeLeft, 4);
            Assert.Equal(1f, model.GetComponent<live2Ddrive>().eyeRight);

            physicsView.gameObject.SetActive(false);
            calibrationView.gameObject.SetActive(false);
            Live2DRoleData.Json2Instance();
            Assert.Equal(0.4f, Live2DRoleData.data.roles[0].physics, 4);
            Assert.Equal(0.3f, Live2DRoleData.data.settings.eyeLeft, 4);
            Assert.Contains("CallAppMain\nLive2DRoleData\nJson2Instance\n", m_Calls);

            RoleManager.ActiveRole((int)RoleType.Live2D, "l2d-a", (int)TabIndex.Tab_Live2D);
            model = RoleManager.roleCurrent.transform.GetChild(0);
            Assert.Equal(0.4f, model.GetComponent<Live2D.Cubism.Framework.Physics.CubismPhysicsController>().customScale, 4);
            Assert.Equal(0.3f, model.GetComponent<live2Ddrive>().eyeLeft, 4);
        }

        // Job: the face-build editor: one part per component (a new face replaces the old one), decorations stack by
        // style, a part can be removed; creating the role writes its two icons and closes the editor.
        [Fact]
        public void FaceBuildEditorAddsReplacesAndRemovesParts()
        {
            StartView();
            new GameObject("CustomHumanManager").AddComponent<CustomHuman.CustomHumanManager>();
            var editor = new GameObject("FaceBuildCamera").AddComponent<Camera>().gameObject.AddComponent<FaceBuildManager>();
            editor.faceBuildCanvas = new GameObject("FaceBuildCanvas", typeof(RectTransform), typeof(Canvas));
            editor.faceBuildCanvas.GetComponent<RectTransform>().sizeDelta = new Vector2(800, 600);
            editor.rectScreen = new GameObject("Screen", typeof(RectTransform)).AddComponent<UIFaceBuildImage_Whole>();
            editor.rectScreen.transform.SetParent(editor.faceBuildCanvas.transform, false);
            Engine.Frame();
            CustomHuman.ComponentInfo Part(string name, CustomHuman.ComponentEnum component, string style = "")
            {
                string png = CustomHuman.CustomHumanManager.GetInstance().GetPngRootPath(false) + name + ".png";
                Directory.CreateDirectory(Path.GetDirectoryName(png));
                File.WriteAllBytes(png, new Texture2D(8, 8).EncodeToPNG());
                return new CustomHuman.ComponentInfo { name = name, component = component, style = style,
                    fileInfos = new[] { new CustomHuman.ComponentFileInfo { rootPath = name + ".png" } } };
            }
            string[] Layers() => Enumerable.Range(0, editor.rectScreen.transform.childCount)
                .Select(i => editor.rectScreen.transform.GetChild(i).name).ToArray();

            var eye = Part("eye1", CustomHuman.ComponentEnum.EYE);
            editor.FaceBuildStart(new CustomHuman.ComponentInfoMsg { componentList = { Part("face1", CustomHuman.ComponentEnum.FACE), eye,
                Part("bow", CustomHuman.ComponentEnum.DECORATIONS, "head") } });
            Assert.True(editor.faceBuildCanvas.activeSelf);
            Assert.Equal(new[] { "face1", "eye1", "bow" }, Layers());

            editor.UpdateComponent(Part("face2", CustomHuman.ComponentEnum.FACE));
            editor.UpdateComponent(Part("hat", CustomHuman.ComponentEnum.DECORATIONS, "head"));
            editor.UpdateComponent(Part("scarf", CustomHuman.ComponentEnum.DECORATIONS, "neck"));
            editor.RemoveComponent(eye);
            Engine.Frame();
            Assert.Equal(new[] { "face2", "hat", "scarf" }, Layers());

            string dir = Path.Combine(FilePath.DataPath, "newRole");
            Directory.CreateDirectory(dir);
            editor.CreateRole(dir);
            Engine.Frame();
            Assert.True(File.Exists(Path.Combine(dir, "icon1.png")));
            Assert.True(File.Exists(Path.Combine(dir, "icon.png")));
            Assert.False(editor.faceBuildCanvas.activeSelf);
            Assert.Empty(Layers());
        }

        // Job: curate talking-head portraits: step through a folder of PNGs (picked in the folder dialog), each shown in
        // the view; the toggle copies the current one into the save folder or takes it out again.
        [Fact]
        public void CuratesPortraitsFromAFolder()
        {
            StartView();
            string src = Path.Combine(FilePath.DataPath, "samples"), dst = Path.Combine(FilePath.DataPath, "chosen");
            Directory.CreateDirectory(src);
            Directory.CreateDirectory(dst);
            for (int i = 1; i <= 3; i++) File.WriteAllBytes(Path.Combine(src, "s" + i + ".png"), new Texture2D(8 * i, 8).EncodeToPNG());
            string answers = Path.Combine(FilePath.DataPath, "answers.txt");
            File.WriteAllLines(answers, new[] { "folder " + src, "folder " + dst });
            Environment.SetEnvironmentVariable("WIN32_DIALOG_ANSWERS", answers);

            var view = NewView<PanelTalkingHeadSelectView>("Panel_talkingHeadSelect");
            Engine.Frame();
            view.openPathButton.onClick.Invoke();
            view.savePathButton.onClick.Invoke();
            Assert.Equal("1/3", view.progressText.text);
            Assert.False(view.validToggle.isOn);
            Assert.False(view.preButton.gameObject.activeSelf);
            string Shown() => Args(m_Calls.Last(c => c.Contains("\nActiveTalkingHead\n")), "StringValue")[1];
            string first = Shown();

            void Click() => EventListener.Get(view.validToggle.gameObject).OnPointerClick(new PointerEventData(EventSystem.current));
            view.nextButton.onClick.Invoke();
            string second = Shown();
            Assert.NotEqual(first, second);
            string saved = Path.Combine(dst, Path.GetFileName(second));
            view.validToggle.isOn = true;
            Click();
            Assert.Equal(File.ReadAllBytes(second), File.ReadAllBytes(saved));
            view.nextButton.onClick.Invoke();
            Assert.Equal("3/3", view.progressText.text);
            Assert.False(view.validToggle.isOn);
            Assert.False(view.nextButton.gameObject.activeSelf);
            view.preButton.onClick.Invoke();
            Assert.Equal("2/3", view.progressText.text);
            Assert.True(view.validToggle.isOn);
            view.validToggle.isOn = false;
            Click();
            Assert.False(File.Exists(saved));

            Assert.Equal(second, Shown());
            RoleManager.ActiveTalkingHead(second, second);
            Assert.Equal(new Texture2D(2, 2).LoadImage(File.ReadAllBytes(second)) ? 8 * int.Parse(Path.GetFileNameWithoutExtension(second).Substring(1)) : 0,
                RoleManager.roleCurrent.GetComponentInChildren<TalkHeadRawImg>().texture.width);
        }

    }

    // Job: delete a model, in the menu program as it runs (the deletion's toast needs AppManager) into LiveToolUI, whose
    // receiver calls the view's side at once.
    public class RoleManagerDeleteTests : RoleView, IClassFixture<ServerStandIn>
    {
        public RoleManagerDeleteTests(ServerStandIn server) { m_Server = server; }

        // Job: delete a model from the VRM list: its folder and entry go, the list is saved, and the view is told to drop
        // the shown model (DestroyCurRole), which leaves no role in the cache.
        [Fact]
        public void DeletingTheShownModelRemovesItAndClearsTheView()
        {
            StartView(menu: true);
            VRMRole alice = AddVrm("vrm-a", "Alice");
            AddVrm("vrm-b", "Bella");
            VRMRoleData.Instance2Json();
            RoleManager.ActiveRole((int)RoleType.VRM, "vrm-a", (int)TabIndex.Tab_VRM);

            NewView<VRMRoleView>("Panel_vrm").DeleteToggle(VRMRoleData.data.FindItem("vrm-a"));
            Assert.False(Directory.Exists(alice.GetDir()));
            Assert.Equal(new[] { "vrm-b" }, JObject.Parse(File.ReadAllText(Path.Combine(FilePath.DataPath, "VRMRoleSet.json")))["roles"].Select(r => (string)r["id"]));
            Assert.Contains("CallAppMain\nRoleManager\nDestroyCurRole\n", m_Calls);
            Assert.True(RoleManager.roleCurrent == null, "nothing is shown");
            Assert.Equal((int)RoleType.Null, SceneData.data.cache.roleType);
        }

        // Job: a saved role whose folder lacks its model file, at the start: AppMain's restore of the scene cache gets
        // nothing shown and resets the cache, so the start falls back to the packaged default avatar.
        [Fact]
        public void ASavedRoleWithoutItsModelFileFallsBackToTheDefaultAvatar()
        {
            MenuStartTests.Start(m_Server, dir =>
            {
                CustomRoleData.Json2Instance();
                var role = new CustomRole("psd", "psd-1", RoleType.Custom) { id = "psd-1", modelAddress = "psd-1" };
                CustomRoleData.data.roles.Add(role);
                CustomRoleData.Instance2Json();
                Directory.CreateDirectory(role.GetDir());
                File.WriteAllText(Path.Combine(dir, "SceneSet.json"), JsonUtility.ToJson(new SceneSet { cache = new SceneCache
                    { roleType = (int)RoleType.Custom, roleIndex = "psd-1", tabIndex = (int)TabIndex.Tab_Custom } }));
            });
            MenuStartTests.Until(() => MenuStartTests.Loaded.Contains("LiveToolUI"));
            Frames(2);
            Assert.NotNull(GameObject.Find("avatar-c(Clone)"));
            Assert.Equal("avatar-c", RoleManager.CurRole.name);
            Assert.Equal((int)RoleType.Default, SceneData.data.cache.roleType);
            Assert.Equal("2", SceneData.data.cache.roleIndex);
        }
    }

    // The view's parts that RoleManager works with, the stores it reads, the models made for the tests and the calls
    // the view sends (m_Calls).
    public abstract class RoleView : IDisposable
    {
        protected ServerStandIn m_Server;
        protected readonly List<string> m_Calls = new List<string>();
        protected ViewInteractive m_View;
        string m_ProgramPath;

        public void Dispose()
        {
            if (m_View != null) RoleManager.DestroyCurRole();
            RoleManager.roleCurrent = null;
            RoleManager.CurRole = null;
            RoleManager.OnRoleTypeChanged = null;
            RoleTransJson.clipboardData = new RoleTransClipboard();
            Live2DRoleData.editingIndex = -1;
            Environment.SetEnvironmentVariable("WIN32_DIALOG_ANSWERS", null);
            MenuStartTests.End();
            if (m_ProgramPath != null) Application.s_DataPath = m_ProgramPath;
        }

        static string Repository()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "stubs", "Server", "server.py"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }

        // The view's parts as its main scene holds them, and the stores AppMain.StartUp loads; menu: the menu's start-up
        // (AppManager with its toasts) into LiveToolUI, whose AppMain starts the view; otherwise built here, with two
        // default 3D roles.
        protected void StartView(bool menu = false)
        {
            if (menu)
            {
                MenuStartTests.Start(m_Server, dir => { });
                MenuStartTests.Until(() => MenuStartTests.Loaded.Contains("LiveToolUI"));
                Engine.Frame();
                CdMsg.ProcessSender.Instance.OnSendMsg += (msg, source) => m_Calls.Add(msg);
                m_View = ViewInteractive.GetInstance();
                return;
            }
            else
            {
                MenuStartTests.End();
                TestData.NewDataPath();
                m_ProgramPath = Application.s_DataPath;
                Application.s_DataPath = Application.persistentDataPath + "-program";
                // The packaged list of default roles (none packaged: the test's roles are downloaded ones).
                string packaged = Path.Combine(Application.streamingAssetsPath, "defaultRes", "DefaultDownloadRoleSet.json");
                Directory.CreateDirectory(Path.GetDirectoryName(packaged));
                File.WriteAllText(packaged, "{\"roles\": [], \"version\": 1}");
                Engine.PrefabProvider = new Player.SceneTable(Path.Combine(Repository(), "stubs", "Player", "scenes.txt")).Prefab;
                new GameObject("ProcessSender").AddComponent<CdMsg.ProcessSender>();
                new GameObject("EventSystem").AddComponent<EventSystem>();
            }
            Config.GlobalOtherConfig.IsSplit = false;
            CdMsg.ProcessSender.Instance.OnSendMsg += (msg, source) => m_Calls.Add(msg);

            AddDefaultRoles();
            RoleManager.InitRoles();
            SceneData.Json2Instance();
            RoleTransJson.init();
            Config.GlobalConfigData.Json2Instance();
            DecorationsManager.init();

            var camera = new GameObject("Main Camera").AddComponent<Camera>();
            m_View = camera.gameObject.AddComponent<ViewInteractive>();
            m_View.postProcess = camera.gameObject.AddComponent<UnityEngine.Rendering.PostProcessing.PostProcessVolume>();
            m_View.Init();
            new GameObject("LipSync").AddComponent<LipSync.LipSyncHandler>();
            new GameObject("TalkingHeadHandler").AddComponent<TalkingHeadHandler>();
            new GameObject("Canvas-TalkingHead", typeof(RectTransform), typeof(Canvas));
            Engine.Frame();
        }

        // Two downloaded default 3D roles, downloadId 1 "mei" and 2 "rin", each with its bundle.
        static void AddDefaultRoles()
        {
            var set = new DefaultDownloadRoleSet();
            var models = new Default3dRoleSet();
            string[] names = { "mei", "rin" };
            for (int i = 0; i < names.Length; i++)
            {
                set.roles.Add(new DefaultDownloadRole(i + 1, names[i], "", RoleType.Default, false, "", true));
                var model = new Default3dRole(names[i], names[i] + "-" + Guid.NewGuid().ToString("N"), "", true);
                models.roles.Add(model);
                string bundle = Path.Combine(FilePath.DataPath, model.GetBundlePath);
                Directory.CreateDirectory(Path.GetDirectoryName(bundle));
                using (var zip = new System.IO.Compression.ZipArchive(File.Create(bundle), System.IO.Compression.ZipArchiveMode.Create))
                using (var prefab = new StreamWriter(zip.CreateEntry("model.prefab").Open()))
                    prefab.Write(names[i] + "\n" + names[i] + "/Body\n");
            }
            set.Instance2Json(Path.Combine(FilePath.DataPath, "DefaultDownloadRoleSet.json"));
            File.WriteAllText(Path.Combine(FilePath.DataPath, "Default3dRoleSet.json"), JsonUtility.ToJson(models));
        }

        protected VRMRole AddVrm(string id, string title)
        {
            var role = new VRMRole { id = id, modelAddress = id, name = title };
            Directory.CreateDirectory(role.GetDir());
            role.vrm = Path.Combine(role.GetDir(), "model.vrm");
            var gltf = new JObject
            {
                ["asset"] = new JObject { ["version"] = "2.0" },
                ["nodes"] = new JArray(new JObject { ["name"] = "Hips", ["children"] = new JArray(1) },
                    new JObject { ["name"] = "Head", ["translation"] = new JArray(0, 0.5, 0) }),
                ["scenes"] = new JArray(new JObject { ["nodes"] = new JArray(0) }),
                ["scene"] = 0,
                ["extensions"] = new JObject
                {
                    ["VRM"] = new JObject
                    {
                        ["meta"] = new JObject { ["title"] = title },
                        ["humanoid"] = new JObject { ["humanBones"] = new JArray(new JObject { ["bone"] = "hips", ["node"] = 0 },
                            new JObject { ["bone"] = "head", ["node"] = 1 }) },
                        ["blendShapeMaster"] = new JObject { ["blendShapeGroups"] = new JArray(
                            new JObject { ["name"] = "A", ["presetName"] = "a", ["binds"] = new JArray() }) },
                    },
                },
            };
            byte[] json = Encoding.UTF8.GetBytes(gltf.ToString(Formatting.None).PadRight((gltf.ToString(Formatting.None).Length + 3) / 4 * 4));
            using (var w = new BinaryWriter(File.Create(role.vrm)))
            {
                w.Write(0x46546C67); w.Write(2); w.Write(12 + 8 + json.Length);
                w.Write(json.Length); w.Write(0x4E4F534A); w.Write(json);
            }
            VRMRoleData.data.roles.Add(role);
            VRMRoleData.Instance2Json();
            return role;
        }

        protected void AddLive2D(string id, string name)
        {
            var role = new Live2DRole { id = id, modelAddress = id, name = name };
            string dir = role.GetDir();
            Directory.CreateDirectory(dir);
            role.json = Path.Combine(dir, name + ".model3.json");
            File.WriteAllText(role.json, new JObject
            {
                ["Version"] = 3,
                ["FileReferences"] = new JObject { ["Moc"] = name + ".moc3", ["Physics"] = name + ".physics3.json" },
                ["Groups"] = new JArray(new JObject { ["Target"] = "Parameter", ["Name"] = "EyeBlink", ["Ids"] = new JArray("ParamEyeLOpen") }),
            }.ToString());
            File.WriteAllBytes(Path.Combine(dir, name + ".moc3"), new byte[] { 0x4D, 0x4F, 0x43, 0x33 });
            File.WriteAllText(Path.Combine(dir, name + ".physics3.json"), "{\"PhysicsSettings\": [{\"Input\": [{\"Source\": {\"Target\": \"Parameter\", \"Id\": \"ParamAngleX\"}}], \"Output\": [{\"Destination\": {\"Target\": \"Parameter\", \"Id\": \"ParamHairFront\"}}]}]}");
            role.motions = Path.Combine(dir, "motions");
            role.specialPose = Path.Combine(dir, "pose.txt");
            Live2DRoleData.data.roles.Add(role);
            Live2DRoleData.Instance2Json();
        }

        protected string Portrait(string file, int width)
        {
            string path = Path.Combine(FilePath.DataPath, file);
            File.WriteAllBytes(path, new Texture2D(width, 8).EncodeToPNG());
            return path;
        }

        // A view whose inspector fields hold new widgets, as the engine stand-in fills them for a scene object.
        protected static T NewView<T>(string name) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.SetActive(false);
            T view = go.AddComponent<T>();
            foreach (var f in typeof(T).GetFields().Where(f => f.GetValue(view) == null))
            {
                if (f.FieldType == typeof(GameObject)) f.SetValue(view, Child(go, f.Name, typeof(RectTransform)).gameObject);
                else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract)
                    f.SetValue(view, Child(go, f.Name, f.FieldType));
            }
            go.SetActive(true);
            return view;
        }

        static Component Child(GameObject parent, string name, Type type)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent.transform, false);
            return go.GetComponent(type) ?? go.AddComponent(type);
        }

        // A Live2D settings panel: its sliders (0..100 for values 0..1) with their input fields and a second child.
        protected static T NewPanel<T>(string name) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.SetActive(false);
            T view = go.AddComponent<T>();
            foreach (var f in typeof(T).GetFields())
            {
                if (f.FieldType == typeof(SliderInputField))
                {
                    var field = (SliderInputField)Child(go, f.Name, typeof(SliderInputField));
                    field.slider = (Slider)Child(field.gameObject, "Slider", typeof(Slider));
                    field.slider.maxValue = 100;
                    field.input = (InputField)Child(field.gameObject, "Input", typeof(InputField));
                    f.SetValue(view, field);
                }
                else if (typeof(Component).IsAssignableFrom(f.FieldType)) f.SetValue(view, Child(go, f.Name, f.FieldType));
            }
            go.SetActive(true);
            Engine.Frame();
            return view;
        }

        // The values of one kind in a call's parameters.
        protected static string[] Args(string call, string kind) =>
            JArray.Parse(call.Split('\n')[3]).Select(p => (string)p[kind]).ToArray();

        protected static void Frames(int n)
        {
            for (int i = 0; i < n; i++) Engine.Frame();
        }
    }
}
