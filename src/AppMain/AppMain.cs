/*
 * Unity entry component that boots the app in one of two layouts: a single process, or a split
 * pair where a menu instance and a view instance run this component with different inspector
 * flags. Awake decides whether to launch right away, and Update starts the view side on its first
 * frame. StartUp loads every data set and manager once, guarded by inited. Launcher adds the
 * menu-side work and, in split mode, sends a StartUp call through CdMsg.ProcessSender. Scene and
 * role state lives in SceneData.data.cache; ActiveSceneCache restores it at start-up, and
 * SaveSceneCache writes it back during AppQuit, which ends by killing the process.
 */
using UnityEngine;

namespace AppMain
{
    public class AppMain : MonoBehaviour
    {
        private static AppMain instance;

        /// <summary>
        /// Returns the cached instance and searches the scene with FindObjectOfType only while none
        /// is cached. If the scene has none, it logs and returns null, so callers must handle null.
        /// </summary>
        public static AppMain GetInstance()
        {
            if (instance == null)
            {
                instance = FindObjectOfType<AppMain>();
            }
            if (instance == null)
            {
                Debug.Log("AppMain GetInstance:null");
            }
            return instance;
        }
        /// <summary>
        /// Set in the inspector and copied into Config.GlobalOtherConfig in Awake. IsSplit selects
        /// the split layout, and IsSplitMenu or IsSplitView says which side this instance is.
        /// </summary>
        public bool IsSplit;
        public bool IsSplitMenu;
        public bool IsSplitView;

        /// <summary>
        /// Set by the first StartUp call, so later calls from Update, Launcher or a remote StartUp
        /// request return at once.
        /// </summary>
        private bool inited;
        private bool initCam;

        public bool Inited => inited;

        [HideInInspector] public bool isPendantMode;

        [HideInInspector] public bool isStart;

        private void Awake()
        {
            Debug.Log("AppMain Awake new!");

            // isStart is true only when the first command-line argument parses as true; see
            // CheckCmdArgs.
            isStart = CheckCmdArgs();
            Config.GlobalOtherConfig.IsSplit = IsSplit;
            Debug.Log("AppMain Awake:"+ IsSplit);
            Config.GlobalOtherConfig.IsSplitMenu = IsSplitMenu;
            Config.GlobalOtherConfig.IsSplitView = IsSplitView;
            // A single-process app launches at once. In split mode only the menu side launches
            // here, and only when started with the true argument; the view side waits for Update.
            if(!IsSplit) {
                Launcher();
            } else {
                if (IsSplit && isStart && IsSplitMenu) {
                    Launcher();
                }
            }
        }

        private void Start()
        {
        }

        private void Update()
        {
            // The split view side never runs Launcher, so it starts up on its first frame.
            // StartUp's guard makes later frames skip this call.
            if (IsSplit && IsSplitView && !(inited)) {
                StartUp();
            }
            UpdatePendant();
        }

        private void OnApplicationQuit()
        {
            // In split mode, neither side clears the memory map or runs AppQuit from here.
            if (!IsSplit)
            {
                MemoryMapper.Clear();
                AppQuit();
            }
        }

        private bool CheckCmdArgs()
        {
            var args = System.Environment.GetCommandLineArgs();
            bool value = false;
            // args[0] is the executable path, so args[1] is the first real argument. "app.exe
            // true" returns true, while "app.exe false", "app.exe yes" or no argument logs an
            // error and returns false.
            if (args.Length >= 2 && bool.TryParse(args[1], out value) && value) {
                return true;
            } else {
                Debug.LogError("Command line args error.");
                return false;
            }
        }

        public void Launcher()
        {
            // In a single process, StartUp loads everything here. On the split menu side, StartUp
            // is requested through CdMsg, and StartUpData loads only the data sets locally.
            if (!IsSplit) {
                StartUp();
            } else {
                if (IsSplitMenu) {
                    CdMsg.ProcessSender.Instance.DoProcessCall(new CdMsg.FunCall() {
                        Namespace = "AppMain",
                        className = "AppMain",
                        MethodName = "StartUp",
                    });
                    StartUpData();
                }
            }

            // These steps follow for every launch mode, with CheckNewUser running before
            // InitDefaultRole and the guide init.
            CheckNewUser();
            MyFacade.GetInstance().Launch();

            // FPSIndex selects from ConstantConfig.fpsOfMenu: index 0 gives 30, 1 gives 27 and 2
            // gives 24. Any other index throws IndexOutOfRangeException.
            Application.targetFrameRate = ConstantConfig.fpsOfMenu[SettingData.FPSIndex];

            InitDefaultRole();

            GuideManager.Instance.Init();
        }

        private void StartUpData()
        {
            // Does nothing unless IsSplit. It loads the data sets StartUp loads, except
            // RoleTransJson and SettingData, and it adds HotKeyData, which StartUp does not load.
            // None of StartUp's manager or scene setup runs here.
            if (IsSplit) {

                RoleManager.InitRoles();
                ActionManager.init();
                ExpressionManager.init();
                ModelEffectData.Json2Instance();

                ParamData.Json2Instance();
                SceneData.Json2Instance();
                EventDecJson.Json2Instance();
                HotKeyData.Json2Instance();
                Config.GlobalConfigData.Json2Instance();
                Gift.GiftItemDataSet.Json2Instance();
                Login.UserData.Json2Instance();
                DlcFilesJson.Json2Instance();
                GiftDropData.Json2Instance();
                LiveConfigData.Json2Instance();
                GuideData.Json2Instance();
            }
        }

        public void StartUp()
        {
            // Runs at most once per instance. inited is set before any loading, so if a step below
            // throws, a later call will not retry.
            if (inited)
            {
                return;
            }
            inited = true;

            Debug.Log("Start up.");

            RoleManager.InitRoles();
            ActionManager.init();
            ExpressionManager.init();
            ModelEffectData.Json2Instance();

            ParamData.Json2Instance();
            SceneData.Json2Instance();
            EventDecJson.Json2Instance();
            RoleTransJson.init();
            Login.UserData.Json2Instance();
            SettingData.Json2Instance();
            Config.GlobalConfigData.Json2Instance();

            Gift.GiftItemDataSet.Json2Instance();
            DlcFilesJson.Json2Instance();
            GiftDropData.Json2Instance();
            LiveConfigData.Json2Instance();
            GuideData.Json2Instance();

            HotKeyManager.GetInstance().Init();
            ViewInteractive.GetInstance().Init();

            ScenesManager.init();
            DecorationsManager.init();

            PelsaNia.PelsaNiaHandler.GetInstance().Init();
            PelsaNia.PelsaNiaHandler.GetInstance().Inited = true;

            // Must follow the loads and inits above, since it reads SceneData.data.cache and
            // drives RoleManager, ScenesManager and DecorationsManager.
            ActiveSceneCache();

            if(AppVar.IsNewPriveniaLive) {
                WindowsTools.HideTaskBar(WindowsTools.ThisWnd);
            }
        }

        /// <summary>
        /// Saves the scene cache first, while the scene and roles it reads are still active. It
        /// then shuts down subsystems and ends the process itself.
        /// </summary>
        public void AppQuit()
        {
            // save scene settings
            SaveSceneCache();

            ActionManager.Release();

            BackgroundCanvas.OnAppQuit();

            MultPlayer.MultPlayerManager.GetInstance().OnAppQuit();
            
            AppManager.QuitGame();

            // While a screen recording runs, the recording is ended and the Close coroutine delays
            // the kill by 3 seconds. Otherwise the process is killed at once.
            if (ScreenShotManager.GetInstance().isRecording)
            {
                ScreenShotManager.GetInstance().ScreenRecordEnd();
                StartCoroutine(Close(3f));
            }
            else
            {
                System.Diagnostics.Process.GetCurrentProcess().Kill();
            }
        }
        
        //录制视频结束需要3秒处理时间释放线程，不然可能导致视频损坏
        System.Collections.IEnumerator Close(float time)
        {
            yield return new WaitForSeconds(time);
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }

        private void InitDefaultRole()
        {
            Debug.Log("InitDefaultRole:" + System.DateTime.Now);

            // Falls back to the default role in four cases: there is no cache, the role type is
            // negative, the role type is not below both RoleType.DownLoad and
            // RoleType.CustomHuman, or the role index is empty.
            var cache = SceneData.data.cache;
            if (cache == null || cache.roleType < 0 || cache.roleType >= (int)RoleType.DownLoad || cache.roleType >= (int)RoleType.CustomHuman ||
                string.IsNullOrEmpty(cache.roleIndex))
            {
                // Requests RoleManager.ActiveDefaultByIndex with index 2 through CdMsg, matching
                // the roleIndex written into the cache below.
                CdMsg.ProcessSender.Instance.DoProcessCall(new CdMsg.FunCall()
                {
                    Namespace = "AppMain",
                    className = "RoleManager",
                    MethodName = "ActiveDefaultByIndex",
                    parameters = new CdMsg.FunParam[] { new CdMsg.FunParam { IntValue = "2" } }
                });

                if (cache == null)
                {
                    cache = new SceneCache();
                }
                cache.roleType = 0;
                cache.roleIndex = "2";
                cache.roleName = "";
                cache.isPublicRole = true;

                // The switch_role payload has the form type:index:flag; this branch always sends
                // Default:2:true.
                PureMVC.Patterns.Facade.Instance.SendNotification("switch_role", RoleType.Default.ToString() + ":" + 2 + ":true");
            }
            else
            {
                // Uses the same format filled from the cache. The flag is true only when tabIndex
                // is 0, so tabIndex 1 sends false.
                PureMVC.Patterns.Facade.Instance.SendNotification("switch_role", (RoleType)cache.roleType + ":" + cache.roleIndex + ":" + (cache.tabIndex == 0 ? "true" : "false"));
            }
        }

        private void CheckNewUser()
        {
            // A user counts as new when the scene data or its cache is missing, or when the tool
            // toast has never been marked shown.
            if (SceneData.data == null || SceneData.data.cache == null || !SettingData.IsShowedToolToast)
            {
                AppVar.IsNewUser = true;
            }
        }

        /// <summary>
        /// For a new user, shows a toast through BackgroundCanvas calls and hides it after
        /// TimeDelaInvokeHelper counts 10. In Privenia live mode this is the live toast, otherwise
        /// the tool toast. Only the live branch sets SettingData.IsShowedToolToast, which
        /// CheckNewUser reads.
        /// </summary>
        private void NewUserGuide()
        {
            if (AppVar.IsNewUser)
            {
                if (AppVar.IsNewPriveniaLive)
                {
                    CdMsg.ProcessSender.Instance.DoProcessCall(new CdMsg.FunCall()
                    {
                        Namespace = "",
                        className = "BackgroundCanvas",
                        MethodName = "SetLiveToast",
                        parameters = new CdMsg.FunParam[] { new CdMsg.FunParam { BoolValue = true.ToString() } }
                    });
                    TimeDelaInvokeHelper.StartCountTime(10, () => {
                        SettingData.IsShowedToolToast = true;
                        CdMsg.ProcessSender.Instance.DoProcessCall(new CdMsg.FunCall()
                        {
                            Namespace = "",
                            className = "BackgroundCanvas",
                            MethodName = "SetLiveToast",
                            parameters = new CdMsg.FunParam[] { new CdMsg.FunParam { BoolValue = false.ToString() } }
                        });
                    });
                    return;
                }

                CdMsg.ProcessSender.Instance.DoProcessCall(new CdMsg.FunCall()
                {
                    Namespace = "",
                    className = "BackgroundCanvas",
                    MethodName = "SetToolToast",
                    parameters = new CdMsg.FunParam[] { new CdMsg.FunParam { BoolValue = true.ToString() } }
                });
                TimeDelaInvokeHelper.StartCountTime(10, () => {
                    CdMsg.ProcessSender.Instance.DoProcessCall(new CdMsg.FunCall()
                    {
                        Namespace = "",
                        className = "BackgroundCanvas",
                        MethodName = "SetToolToast",
                        parameters = new CdMsg.FunParam[] { new CdMsg.FunParam { BoolValue = false.ToString() } }
                    });
                });
            }
        }

        public void QualitySetting(int value)
        {
            QualitySettings.antiAliasing = value;
        }

        public void FpsSetting(int value)
        {
            Application.targetFrameRate = value;
        }

        public void SetBodyLoadingStatus(bool isFinish)
        {
            PureMVC.Patterns.Facade.Instance.SendNotification("UPDATE_LOADING_BODY_TIPS", isFinish);
        }

        public void ResolutionSetting(int width, int height)
        {
            // Resizing is ignored in Privenia live mode.
            if (AppVar.IsNewPriveniaLive){
                return;
            }

            WindowsTools.ShowWindow(WindowsTools.ThisWnd, 1);
            WindowsTools.SetWndSizeWithCurPos(width, height);
            // Runs after the window resize so the face-building rect matches the new screen size.
            FaceBuildManager.GetInstance().ResizeRectWithScreen();
        }

        private void ActiveSceneCache()
        {
            // SceneData.data must already be loaded. Only the cache inside it may be null, and
            // then nothing is restored.
            var cache = SceneData.data.cache;
            if (cache != null)
            {
                ViewInteractive.GetInstance().SetCurRoleType((RoleType)cache.roleType);
                // The role type is applied even when no role is activated. A roleType of -1 or an
                // empty roleIndex skips activation.
                if (cache.roleType != -1 && !string.IsNullOrEmpty(cache.roleIndex))
                {
                    RoleManager.ActiveRole(cache.roleType, cache.roleIndex, cache.tabIndex);
                }

                // sceneName
                if (string.IsNullOrEmpty(cache.sceneName)) {
                    // A stored scene name wins over the index; only an empty sceneName falls back
                    // to sceneIndex.
                    ScenesManager.ActiveScene(cache.sceneIndex);
                } else {
                    ScenesManager.ActiveScene(cache.sceneName);
                }

                // decorations 2D

                DecorationsManager.ActiveDecConfig(cache.decConfigs);
            }
        }

        public void SaveSceneCache()
        {
            var cache = SceneData.data.cache;
            // A missing cache is created and stored back into SceneData.data, so the scene fields
            // set below are saved with it.
            if (cache == null)
            {
                cache = new SceneCache();
                SceneData.data.cache = cache;
            }

            cache.sceneIndex = ScenesManager.curIndex;
            cache.sceneName = ScenesManager.curName;

            // SceneData is written before the role positions are saved, and the positions are then
            // persisted through RoleTransJson.
            SceneData.Instance2Json();

            // save people position
            RoleManager.SaveRolePlayerPos();
            RoleTransJson.Instance2Json();
        }

        /// <summary>
        /// The view's body-detection state (PelsaNiaHandler's BodyChecker), handed on to the menu's panels as
        /// CameraHelper.SetFaceFullMessage hands on the face's.
        /// </summary>
        public static void SetBodyFullMessage(bool isFull)
        {
            PureMVC.Patterns.Facade.Instance.SendNotification("setBodyFullMessage", isFull);
        }

        public void SwitchPendantMode(bool value)
        {
            // Turning the mode on only sets the flag, which makes UpdatePendant refresh the
            // pendant window every frame. Turning it off also calls PendantOff.
            isPendantMode = value;

            if (!value)
            {
                PendantWindow.PendantOff();
            }
        }

        private void UpdatePendant()
        {
            if (isPendantMode)
            {
                PendantWindow.PendantRefresh();
            }
        }

        public void EnableScreenRecord(bool isSucc)
        {
            PureMVC.Patterns.Facade.Instance.SendNotification("enable_record", isSucc);
        }
    }
}
