/*
 * Keeps a single on-screen role at a time across several formats: prefab-based default roles,
 * custom models, talking-head UI images, Live2D, VRM and MMD. Most public Active* entry points
 * follow the same path. They call InitRoles on first use, save the outgoing role's camera view
 * with SaveRolePlayerPos, tear it down with DestroyCurRole, and then hand off to an Internal*
 * builder. The builder sets roleCurrent and CurRole, writes the choice into SceneData's cache
 * through SetSceneCacheData, and raises OnRoleTypeChanged. All state is static and shared:
 * roleCurrent, the defaultRoles prefab cache, vrmContext and the temp fields used to restore a
 * role after edit mode. Further helpers cover blend shapes, custom-model parameter handlers, icon
 * capture, the camera-view clipboard and lookup of role data by type and id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Live2D.Cubism.Core;
using Live2D.Cubism.Framework.Motion;
using VRM;
using UniGLTF;
using LibMMD.Unity3D;
using System.IO;

namespace AppMain
{
    public class RoleManager
    {
        /// <summary>
        /// Loaded default-role prefabs keyed by role name. Every Active* entry point treats an
        /// empty dictionary as "not initialised" and calls InitRoles. If InitRoles adds nothing
        /// (all entries downloadable, or split menu mode), the count stays zero and the JSON data
        /// is reloaded on the next activation too.
        /// </summary>
        protected static Dictionary<string, UnityEngine.Object> defaultRoles = new Dictionary<string, UnityEngine.Object>();
        protected static string[,] dfuRolePath = new string[,]
        {
            {
              "roles" , "nvhai6.prefab", 
            },
        };

        /// <summary>
        /// Backing field for CurRole. Each Internal* builder sets it before loading the model, so
        /// after a failed custom load it still names the role that was attempted.
        /// </summary>
        private static BaseRoleJson m_CurRole;
        protected static UnityEngine.Object dfuObj = null;
        /// <summary>
        /// Root object of the displayed role, or null when none is shown. Custom and Live2D roles
        /// get a fresh wrapper object with the loaded model as child, and the Live2D helpers below
        /// read that model through GetChild(0).
        /// </summary>
        public static GameObject roleCurrent = null;
        public static Mesh roleMesh = null;

        public static bool isPupilMove = false;
        private static RoleType curType = RoleType.Null;
        /// <summary>
        /// Role type saved by ActiveEditRole so ActiveTemp can bring the previous role back; reset
        /// to Null once restored.
        /// </summary>
        private static RoleType tempType = RoleType.Null;
        public static RoleType[] roleTypes = new RoleType[5];

        public static BaseRoleJson CurRole
        {
            get => m_CurRole; set => m_CurRole = value;
        }

        /// <summary>
        /// Importer that owns the loaded VRM model. It is kept so DestroyCurRole can release the
        /// root and its resources; it is null whenever the current role is not a VRM.
        /// </summary>
        private static VRMImporterContext vrmContext;

        /// <summary>
        /// Raised after a role is built. The argument is read back from the scene cache rather than
        /// taken from the requested type, so it reflects what SetSceneCacheData stored.
        /// </summary>
        public static Action<RoleType> OnRoleTypeChanged;

        /// <summary>
        /// Role id saved by ActiveEditRole; cleared by ActiveTemp.
        /// </summary>
        private static string tempIndex;
        /// <summary>
        /// Tab saved by ActiveEditRole together with tempType and tempIndex.
        /// </summary>
        private static TabIndex tempTable;

        /// <summary>
        /// MmdGameObject component of the most recently built MMD role; set only in the MMD branch
        /// of InternalActiveVRM.
        /// </summary>
        private static LibMMD.Unity3D.MmdGameObject caceMMDGameObject;

        // 100% 的缩放比    
        private const float scale2DModel = 3.16f;
        private const float scale3DModel = 1.43f;
        private const float scaleCustomModel = 0.9f;
        private const float yOffsetCustomModel = 0.5f;

        public static void ActiveTemp()
        {
            // Replays the type, id and tab that ActiveEditRole stored. Clearing tempIndex
            // afterwards means a second call reaches ActiveRole with a null id and returns at its
            // empty-id check.
            ActiveRole((int)tempType, tempIndex, (int)tempTable);

            tempType = RoleType.Null;
            tempIndex = null;
        }

        /// <summary>
        /// 重新激活一遍当前保存角色
        /// </summary>
        public static void ReActiveCurRole()
        {
            // Without scene data or its cache there is nothing to restore, so the current role
            // stays as it is.
            if (SceneData.data == null || SceneData.data.cache == null)
                return;

            ActiveRole(SceneData.data.cache.roleType, SceneData.data.cache.roleIndex, SceneData.data.cache.tabIndex);
        }

        /// <summary>
        /// Central dispatcher from a persisted (type, id, tab) triple to the right loader. On the
        /// default tab the id is a download id in text form and is parsed to int; non-numeric text
        /// is ignored. On other tabs, Live2D and VRM/MMD ids are turned into list positions with
        /// FindIndex. For example, ActiveRole((int)RoleType.VRM, "abc", (int)TabIndex.Tab_VRM) with
        /// "abc" stored third in VRMRoleData calls ActiveVRM(2, false). Types not listed here do
        /// nothing.
        /// </summary>
        public static void ActiveRole(int type, string index, int tabIndex)
        {
            // An empty id or type -1 returns early and leaves the current role untouched.
            if (string.IsNullOrEmpty(index) || type == -1 || string.IsNullOrEmpty(index))
                return;

            if (tabIndex == (int)TabIndex.Tab_Default)
            {
                int tempIndex;

                if (int.TryParse(index, out tempIndex))
                {
                    ActiveDefault(tempIndex);
                }                    
            }
            else
            {
                // Custom, WELTERIA and TALKINGHEAD ids all go through ActiveCustom(string). It
                // checks custom roles first and then the talking-head library.
                if (type == (int)RoleType.Custom || type == (int)RoleType.WELTERIA || type == (int)RoleType.TALKINGHEAD)
                {
                    ActiveCustom(index);
                }
                else if (type == (int)RoleType.Live2D)
                {
                    // An id missing from Live2DRoleData yields -1. ActiveLive2D then only destroys
                    // the current role and writes an empty cache.
                    ActiveLive2D(Live2DRoleData.data.roles.FindIndex((Live2DRole f) => f.id == index));
                }
                else if (type == (int)RoleType.VRM || type == (int)RoleType.MMD)
                {
                    // MMD roles are stored in VRMRoleData as well; the boolean selects the MMD
                    // loader instead of the VRM importer.
                    ActiveVRM(VRMRoleData.data.roles.FindIndex((VRMRole f) => f.id == index), type == (int)RoleType.MMD);
                }
            }
        }
        /// <summary>
        /// Writes all five cache fields and saves them on every call. DestroyCurRole calls this
        /// with Null values, so a normal activation saves twice: first the empty cache, then the
        /// new role. After saving, the gift-type check is rerun for the new type.
        /// </summary>
        public static void SetSceneCacheData(TabIndex tabIndex, RoleType roleType, string roleName, string roleIndex, bool isPublicRole = false)
        {
            if (SceneData.data == null || SceneData.data.cache == null)
                return;

            SceneData.data.cache.tabIndex = (int)tabIndex;
            SceneData.data.cache.roleType = (int)roleType;
            SceneData.data.cache.roleName = roleName;
            SceneData.data.cache.roleIndex = roleIndex;
            SceneData.data.cache.isPublicRole = isPublicRole;

            SceneData.SaveAndSync();
            
            // 根据换装角色类型 发送相应礼物策略
            CheckGiftValidGiftType(roleType);
        }

        /// <summary>
        /// Last validity value reported to the other process. It starts as true, so nothing is sent
        /// until a role type first turns out to be invalid.
        /// </summary>
        static bool preGiftValidTypeStatus = true;
        /// <summary>
        /// 根据角色类型 校验是否  变更 有效类型发送 并赋值相应信息
        /// </summary>
        public static void CheckGiftValidGiftType(RoleType roleType)
        {
            bool roleTypeValid = Config.GlobalConfigData.GlobalConfig().ValidRoleType(roleType);
            // A message is sent only when validity flips. For example, valid Default (true, equal
            // to the start value, nothing sent), then an invalid type (sends "False"), then
            // another invalid type (nothing sent).
            if (roleTypeValid != preGiftValidTypeStatus)
            {
                CdMsg.ProcessSender.Instance.DoProcessCall(new CdMsg.FunCall()
                {
                    Namespace = "",
                    className = "FentaroMsgManager",
                    MethodName = "SendValidRoleTypeFentaroMsg",
                    parameters = new CdMsg.FunParam[]
                    {
                        new CdMsg.FunParam()
                        {
                            // The flag travels as the text form of the bool, "True" or "False".
                            BoolValue = roleTypeValid.ToString()
                        }
                    }
                });
                // Updated after sending, so repeated calls with the same validity stay silent.
                preGiftValidTypeStatus = roleTypeValid;
            }
        }
        /// <summary>
        /// Resolves a download id to a position in DefaultDownloadRoleSetData, where the first
        /// matching downloadId wins. If nothing matches and id is in range, id is taken as the
        /// position itself. Example: with downloadIds 101 and 102, id 101 gives position 0, id 1
        /// gives position 1 through the fallback, and id 5 gives -1.
        /// </summary>
        public static void ActiveDefault(int id)
        {
            int needIndex = -1;
            for (int i = 0; i < DefaultDownloadRoleSetData.data.roles.Count; i++)
            {
                if (DefaultDownloadRoleSetData.data.roles[i].downloadId.Equals(id))
                {
                    needIndex = i;
                    break;
                }
            }

            if (needIndex < 0 && (id >= 0 && id < DefaultDownloadRoleSetData.data.roles.Count))
            {
                needIndex = id;
            }

            // A result of -1 still goes through ActiveDefaultByIndex, which then only destroys the
            // current role.
            ActiveDefaultByIndex(needIndex);
        }

        /// <summary>
        /// Activates an entry of the download list by position, dispatching on the entry's own
        /// roleType. An out-of-range index leaves no role, because the current one is destroyed
        /// before the range check. Custom, Live2D and VRM entries are resolved to their data
        /// records first by the ext id and then by name. They are cached under Tab_Default with the
        /// download id, so ActiveRole can route them back here.
        /// </summary>
        public static void ActiveDefaultByIndex(int index)
        {
            if (defaultRoles.Count == 0)
            {
                InitRoles();
            }

            // Must run before DestroyCurRole, which nulls roleCurrent and empties the cached
            // roleIndex; afterwards SaveRolePlayerPos would return without storing the outgoing
            // view.
            SaveRolePlayerPos();

            DestroyCurRole();
            if (index >= 0 && index < DefaultDownloadRoleSetData.data.roles.Count)
            {
                DefaultDownloadRole downloadRole = DefaultDownloadRoleSetData.data.roles[index];
                if (downloadRole.roleType == RoleType.Default)
                {
                    // Prefabs skipped by InitRoles (downloadable resources, split menu mode) are
                    // loaded here on demand. This path uses the entry's GetAssetAddress, while
                    // InitRoles uses a fixed asset name.
                    if (!defaultRoles.ContainsKey(downloadRole.name))
                    {
                        var tempDefaultRole = Default3dRoleSetData.data.roles.Find(default3dRole => default3dRole.name.Equals(downloadRole.name));
                        if (tempDefaultRole != null)
                        {
                            defaultRoles.Add(downloadRole.name, AssetsManager.LoadAsset<GameObject>(tempDefaultRole.GetBundlePath, tempDefaultRole.GetAssetAddress()));
                        }
                    }

                    // If no matching Default3d entry was found, nothing is instantiated and the
                    // cache stays empty from DestroyCurRole.
                    if (defaultRoles.ContainsKey(downloadRole.name))
                    {
                        roleCurrent = UnityEngine.Object.Instantiate(defaultRoles[downloadRole.name]) as GameObject;
                        CurRole = DefaultDownloadRoleSetData.data.roles[index];

                        roleCurrent.transform.localPosition = Vector3.zero;

                        // roleIndex is the download id in text form, which ActiveRole parses back
                        // for Tab_Default.
                        SetSceneCacheData(TabIndex.Tab_Default, RoleType.Default, DefaultDownloadRoleSetData.data.roles[index].name,
                                          downloadRole.downloadId.ToString(),
                                          downloadRole.isPublicRole);
                        //动画播放
                        if (roleCurrent.GetComponent<DefaultRoleDrive>() != null
                            && roleCurrent.GetComponent<DefaultRoleDrive>().breathAnimEnable)
                        {
                            // Action id "0" is started only when the prefab's DefaultRoleDrive has
                            // breathing enabled.
                            ActionManager.PlayAction3D("0");
                        }

                        if (SceneData.data != null && SceneData.data.cache != null)
                        {
                            OnRoleTypeChanged?.Invoke((RoleType)SceneData.data.cache.roleType);
                        }
                    }
                }
                else if (downloadRole.roleType == RoleType.Custom)
                {
                    CustomRole customRole = null;
                    // ext carries the bundle role's id; the name lookup is the fallback when ext
                    // does not match.
                    if (BundleCustomRoleSetData.data.FindRole(downloadRole.ext, out customRole) || BundleCustomRoleSetData.data.FindRoleByName(downloadRole.name, out customRole))
                    {
                        InternalActiveCustom(customRole, downloadRole.downloadId.ToString(), TabIndex.Tab_Default,downloadRole.isPublicRole);
                    }
                }
                else if (downloadRole.roleType == RoleType.Live2D)
                {
                    DefaultLive2DRole live2DRole = null;
                    if (DefaultLive2DRoleData.data.FindRoleById(downloadRole.ext, out live2DRole) || DefaultLive2DRoleData.data.FindRoleByName(downloadRole.name, out live2DRole))
                    {
                        InternalActiveLive2D(live2DRole, index, downloadRole.downloadId.ToString(), TabIndex.Tab_Default,downloadRole.isPublicRole);
                    }

                }
                else if (downloadRole.roleType == RoleType.VRM)
                {
                    DefaultVRMRole defaultVRMRole = null;
                    if (DefaultVRMRoleData.data.FindRoleById(downloadRole.ext, out defaultVRMRole) || DefaultVRMRoleData.data.FindRoleByName(downloadRole.name, out defaultVRMRole))
                    {
                        // Default VRM entries always take the VRM importer branch, never the MMD
                        // one.
                        InternalActiveVRM(defaultVRMRole, false, downloadRole.downloadId.ToString(), TabIndex.Tab_Default,downloadRole.isPublicRole);
                    }
                }
            }
        }

        /// <summary>
        /// Activates a custom role by position in CustomRoleData. An index of -1 or one past the
        /// end leaves only the empty cache.
        /// </summary>
        public static void ActiveCustom(int index)
        {
            if (defaultRoles.Count == 0)
            {
                InitRoles();
            }

            SaveRolePlayerPos();

            DestroyCurRole();
            if (index != -1 && index < CustomRoleData.data.roles.Count)
            {
                CustomRole role = CustomRoleData.data.roles[index];
                InternalActiveCustom(role, role.id, TabIndex.Tab_Custom);
            }
            else
            {
                SetSceneCacheData(TabIndex.Tab_Null, RoleType.Null, "", "");
            }
        }

        /// <summary>
        /// Public route into the private ActiveCustom overload for callers that already hold a
        /// CustomRole object.
        /// </summary>
        public static void ActiveFaceBuildTemp(CustomRole role)
        {
            ActiveCustom(role);
        }

        /// <summary>
        /// Custom roles are looked up first, then the talking-head library. If neither matches,
        /// only the cache is cleared and the current role object is left in place. The talking-head
        /// branch goes straight to ActiveTalkingHead, which does not save the outgoing view first.
        /// </summary>
        public static void ActiveCustom(string id)
        {
            if (!string.IsNullOrEmpty(id) && CustomRoleData.data.FindRole(id, out CustomRole role))
            {
                ActiveCustom(role);
            }
            else if (!string.IsNullOrEmpty(id) && TalkingHeadManager.FindRole(id, out TalkingHeadRequestRoleItem item))
            {
                ActiveTalkingHead(item.GetTalkingHeadId(), item.GetDownloadPath());
            }
            else
            {
                SetSceneCacheData(TabIndex.Tab_Null, RoleType.Null, "", "");
            }
        }

        /// <summary>
        /// Same init, save and destroy sequence as the other entry points; a null role ends with an
        /// empty cache.
        /// </summary>
        private static void ActiveCustom(CustomRole role)
        {
            if (defaultRoles.Count == 0)
            {
                InitRoles();
            }

            SaveRolePlayerPos();

            DestroyCurRole();
            if (role != null)
            {
                InternalActiveCustom(role, role.id, TabIndex.Tab_Custom);
            }
            else
            {
                SetSceneCacheData(TabIndex.Tab_Null, RoleType.Null, "", "");
            }
        }

        /// <summary>
        /// Builds a custom role in one of two ways. TALKINGHEAD roles become a UI image under the
        /// "Canvas-TalkingHead" object, using the role icon as input. All other custom types load a
        /// model through CustomRoleLoader, get a wrapper named after the role id, and have
        /// parameters applied by ParamApplyModel. The index string becomes the cached roleIndex and
        /// is the key under which camera views are saved.
        /// </summary>
        private static void InternalActiveCustom(CustomRole role, string index, TabIndex tabIndex, bool isPublicRole = false)
        {
            CurRole = role;

            if (role.roleType == RoleType.TALKINGHEAD)
            {
                GameObject newObj = Resources.Load<GameObject>("TalkingHead/TalkingHeadRoleItem");
                GameObject parent = GameObject.Find("Canvas-TalkingHead");
                // Without the canvas no object is created and roleCurrent stays null.
                // SaveRolePlayerPos then returns early, but the event below still fires.
                if (parent != null)
                {
                    roleCurrent = GameObject.Instantiate<GameObject>(newObj);
                    roleCurrent.transform.SetParent(parent.transform);
                    // Default placement centres the image. With a screen 1920 wide, x is 960 minus
                    // half of BASE_WIDTH; y is the same calculation on height, negated because UI
                    // y grows upward.
                    roleCurrent.transform.localPosition = new Vector3(Screen.width / 2 - TalkHeadRawImg.BASE_WIDTH / 2, -(Screen.height / 2 - TalkHeadRawImg.BASE_HEIGHT / 2));

                    Transform child = roleCurrent.transform.Find("RawImage");
                    if (child != null)
                    {
                        TalkingHeadHandler.Instance.m_OutputImg = child.GetComponent<TalkHeadRawImg>();
                        TalkingHeadHandler.Instance.SetInputImage(role.icon);
                        // The cache must be written before the lookup below, which keys on the
                        // cached roleIndex. Without a RawImage child, that lookup uses the empty
                        // id left by DestroyCurRole.
                        SetSceneCacheData(tabIndex, role.roleType, role.name, index, isPublicRole);
                    }

                    int cacheIndex = RoleTransJson.data.roleTranss.FindIndex((RoleTrans f) => f.id == SceneData.data.cache.roleIndex);
                    if (cacheIndex != -1)
                    {
                        // Restores the position and size saved for this role in an earlier
                        // session, overriding the centred default.
                        roleCurrent.transform.localPosition = RoleTransJson.data.roleTranss[cacheIndex].playerPos;
                        float m_scale = RoleTransJson.data.roleTranss[cacheIndex].playerScale;
                        roleCurrent.transform.Find("RawImage").GetComponent<TalkHeadRawImg>().SetSize(m_scale);
                    }
                }

                // For a talking head seen for the first time, this adds a RoleTransJson entry at
                // the centred default position.
                SaveRolePlayerPos();
                OnRoleTypeChanged?.Invoke((RoleType)SceneData.data.cache.roleType);
                return;
            }

            string error;
            GameObject go = CustomRoleLoader.loadCustomModel(role, out error);
            // The loader's error text is written to shared memory on every call, including
            // successful loads.
            MemoryMapper.WriteString(error);
            if (go == null)
            {
                // On a failed load CurRole is already set, roleCurrent is null, the cache is empty
                // and no event is raised.
                return;
            }

            roleCurrent = new GameObject(role.id);
            go.transform.SetParent(roleCurrent.transform);
            // Only WELTERIA and Custom roles get wind. Its strength comes from the role and is
            // reapplied by ParamApplyModel.
            if (role.roleType.Equals(RoleType.WELTERIA) || role.roleType.Equals(RoleType.Custom))
            {
                if (roleCurrent.GetComponent<WindEffect>() == null)
                {
                    WindEffect wind = roleCurrent.AddComponent<WindEffect>();
                    wind.Init(role.roleType);
                    wind.windStrength = role.windStrength;
                }
            }

            // Runs after WindEffect is added, so the wind strength and all VirtualArchorHandler
            // values reflect the role's data.
            ParamApplyModel(role);

            SetSceneCacheData(tabIndex, role.roleType, role.name, index + "", isPublicRole);

            OnRoleTypeChanged?.Invoke((RoleType)SceneData.data.cache.roleType);
        }

        /// <summary>
        /// Shows a talking-head library item by id and icon path. It is cached as TALKINGHEAD on
        /// Tab_Custom, so a later ActiveRole sends it through ActiveCustom(string), which finds it
        /// in TalkingHeadManager. The size is first reset to 1 and then replaced by any saved
        /// scale.
        /// </summary>
        public static void ActiveTalkingHead(string id, string icon)
        {
            DestroyCurRole();

            GameObject parent = GameObject.Find("Canvas-TalkingHead");
            GameObject newObj = Resources.Load<GameObject>("TalkingHead/TalkingHeadRoleItem");
            if (parent != null)
            {
                roleCurrent = GameObject.Instantiate<GameObject>(newObj);
                roleCurrent.transform.SetParent(parent.transform);
                roleCurrent.transform.localPosition = new Vector3(Screen.width / 2 - TalkHeadRawImg.BASE_WIDTH / 2, -(Screen.height / 2 - TalkHeadRawImg.BASE_HEIGHT / 2));

                Transform child = roleCurrent.transform.Find("RawImage");
                if (child != null)
                {
                    TalkingHeadHandler.Instance.m_OutputImg = child.GetComponent<TalkHeadRawImg>();
                    TalkingHeadHandler.Instance.SetInputImage(icon);
                    SetSceneCacheData(TabIndex.Tab_Custom, RoleType.TALKINGHEAD, "未命名", id);
                    child.GetComponent<TalkHeadRawImg>().SetSize(1f);
                }

                // The key is the id just written to the cache. A match means a saved position and
                // scale from earlier exist for this item.
                int index = RoleTransJson.data.roleTranss.FindIndex((RoleTrans f) => f.id == SceneData.data.cache.roleIndex);
                if (index != -1)
                {
                    roleCurrent.transform.localPosition = RoleTransJson.data.roleTranss[index].playerPos;
                    float m_scale = RoleTransJson.data.roleTranss[index].playerScale;
                    roleCurrent.transform.Find("RawImage").GetComponent<TalkHeadRawImg>().SetSize(m_scale);
                }
            }

            SaveRolePlayerPos();
            OnRoleTypeChanged?.Invoke((RoleType)SceneData.data.cache.roleType);
        }

        public static void ActiveLive2D(int index)
        {
            if (defaultRoles.Count == 0)
            {
                InitRoles();
            }

            SaveRolePlayerPos();

            // Clears the action clips before teardown so motions of the previous role do not stay
            // registered.
            ActionManager.clips.Clear();

            DestroyCurRole();
            if (index != -1 && index < Live2DRoleData.data.roles.Count)
            {
                InternalActiveLive2D(Live2DRoleData.data.roles[index], index, Live2DRoleData.data.roles[index].id, TabIndex.Tab_Live2D);
            }
            else
            {
                SetSceneCacheData(TabIndex.Tab_Null, RoleType.Null, "", "");
            }
        }

        /// <summary>
        /// Builds a Live2D role. It creates a "Live2D" wrapper, releases any earlier Live2D model,
        /// then loads from role.json and parents the model as the wrapper's first child. Special
        /// actions and poses are generated from disk the first time they are missing. After that,
        /// the drive, physics scale and shared calibration settings are applied. The index
        /// parameter is not read here; curIndex is what gets cached.
        /// </summary>
        private static void InternalActiveLive2D(Live2DRole role, int index, string curIndex, TabIndex tabIndex, bool isPublicRole = false)
        {
            roleCurrent = new GameObject("Live2D");

            Live2DRoleLoader.release();
            CurRole = role;

            Transform trans = Live2DRoleLoader.loadModel(role.json);
            trans.SetParent(roleCurrent.transform);

            bool changed = false;

            // Generation runs only while the stored sets are empty and the source exists on disk.
            // Once the sets are saved, later activations skip this step.
            if (role.specialActionsSet == null || role.specialActionsSet.Count == 0)
            {
                if (Directory.Exists(role.motions))
                {
                    ActionManager.InitLive2DSpecialAction(role);
                    changed = true;
                }

            }
            if (role.specialPosesSet == null || role.specialPosesSet.Count == 0)
            {
                if (File.Exists(role.specialPose))
                {
                    RoleExpManager.InitLive2DSpecialPose(role);
                    changed = true;
                }
            }

            // Saving to JSON must happen before the remote Json2Instance call, so the other
            // process reloads the updated file.
            if (changed)
            {
                Live2DRoleData.Instance2Json();
                CdMsg.ProcessSender.Instance.DoProcessCall(new CdMsg.FunCall()
                {
                    Namespace = "AppMain",
                    className = "Live2DRoleData",
                    MethodName = "Json2Instance"
                });
            }

            trans.GetComponent<live2Ddrive>().live2DRole = role;

            // Both helpers read roleCurrent.GetChild(0), so the model must already be parented
            // under the wrapper.
            Live2DPhysicsApply(role.physics);
            Live2DCalibrateModel(Live2DRoleData.data.settings);

            SetSceneCacheData(tabIndex, RoleType.Live2D, role.name, curIndex, isPublicRole);
            OnRoleTypeChanged?.Invoke((RoleType)SceneData.data.cache.roleType);
        }

        #region VRM and MMD

        /// <summary>
        /// Same init, save and destroy sequence as the other entry points. An out-of-range index
        /// ends with an empty cache.
        /// </summary>
        public static void ActiveVRM(int index, bool isMMD)
        {
            if ((defaultRoles.Count == 0))
                InitRoles();

            SaveRolePlayerPos();

            DestroyCurRole();
            if ((((index != -1) && (index < VRMRoleData.data.roles.Count))))
            {
                InternalActiveVRM(VRMRoleData.data.roles[index], isMMD, VRMRoleData.data.roles[index].id, TabIndex.Tab_VRM);
                return;
            }

            SetSceneCacheData(TabIndex.Tab_Null, RoleType.Null, "", "");
        }

        /// <summary>
        /// The VRM branch reads the whole file at role.vrm, parses it as GLB, loads it and shows
        /// its meshes. It keeps the importer in vrmContext for teardown, resets the root transform
        /// and attaches vrmDrive. The MMD branch loads role.vrm into an MmdGameObject, lowered by
        /// 0.1, turned 180 degrees about Y and scaled to 0.1, with self and cast shadows forced on
        /// and playback started.
        /// </summary>
        private static void InternalActiveVRM(VRMRole role, bool isMMD, string curIndex, TabIndex tabIndex, bool isPublicRole = false)
        {
            CurRole = role;

            if (isMMD == false)
            {
                // A new importer is created per load; DestroyCurRole has already released the
                // previous one.
                vrmContext = new VRMImporterContext();
                var data = File.ReadAllBytes(role.vrm);
                vrmContext.ParseGlb(data);
                vrmContext.Load();
                vrmContext.ShowMeshes();
                vrmContext.EnableUpdateWhenOffscreen();
                vrmContext.ShowMeshes();
                roleCurrent = vrmContext.Root;

                roleCurrent.transform.localPosition = new Vector3(0, 0, 0);
                roleCurrent.transform.localScale = Vector3.one;
                roleCurrent.transform.localRotation = Quaternion.Euler(0, 0, 0);

                var vrmDrive = roleCurrent.AddComponent<vrmDrive>();
                vrmDrive.vrmRole = role;
                vrmDrive.setStandard(role.isStandard);

                // The cache and event come before the breathing check, so listeners see the VRM
                // type even if no animation starts.
                SetSceneCacheData(tabIndex, RoleType.VRM, role.name, curIndex, isPublicRole);
                OnRoleTypeChanged?.Invoke((RoleType)SceneData.data.cache.roleType);

                //动画播放
                if (roleCurrent.GetComponent<DefaultRoleDrive>() != null
                    && roleCurrent.GetComponent<DefaultRoleDrive>().breathAnimEnable)
                {
                    ActionManager.PlayAction3D("0");
                }

            }
            else
            {
                roleCurrent = LibMMD.Unity3D.MmdGameObject.CreateGameObject("MmdGameObject");
                roleCurrent.transform.localPosition = new Vector3(0, -0.1f, 0);
                roleCurrent.transform.localRotation = Quaternion.Euler(0, 180, 0);
                roleCurrent.transform.localScale = Vector3.one * 0.1f;

                var mmdGameObject = roleCurrent.GetComponent<LibMMD.Unity3D.MmdGameObject>();
                // Stored only in this branch, so it may refer to an MMD role that is no longer
                // shown.
                caceMMDGameObject = mmdGameObject;

                mmdGameObject.LoadModel(role.vrm);
                mmdGameObject.InitAIDrive();
                mmdGameObject.UpdateConfig(new MmdUnityConfig()
                {
                    EnableDrawSelfShadow = MmdConfigSwitch.ForceTrue,
                    EnableCastShadow = MmdConfigSwitch.ForceTrue
                });
                mmdGameObject.Playing = true;

                SetSceneCacheData(tabIndex, RoleType.MMD, role.name, curIndex, isPublicRole);
                OnRoleTypeChanged?.Invoke((RoleType)SceneData.data.cache.roleType);
            }
        }

        #endregion

        public static void SetActiveRole(bool isActive)
        {
            // Hides or shows the role without destroying it; the cache and vrmContext are
            // unchanged.
            if (roleCurrent != null)
            {
                roleCurrent.gameObject.SetActive(isActive);
            }
        }

        public static SkinnedMeshRenderer skin_ = null;
        /// <summary>
        /// Lazily finds the expression mesh: among all skinned renderers under the role, the last
        /// one in hierarchy order with more than 10 blend shapes wins. After the role is destroyed,
        /// Unity's null check makes skin_ read as null, so the next access scans the new role. If
        /// nothing qualifies, the scan repeats on every access.
        /// </summary>
        public static SkinnedMeshRenderer skin
        {
            get
            {
                if (!skin_ && roleCurrent)
                {
                    foreach (var item in roleCurrent.GetComponentsInChildren<SkinnedMeshRenderer>())
                    {
                        if (item.sharedMesh.blendShapeCount > 10) skin_ = item;
                    }
                }
                return skin_;
            }
        }

        #region 数据结构版本迁移
        /// <summary>
        /// old data struct to version 2, data Compatible
        /// </summary>
        private static void CheckCustomDefaultVersion()
        {
            if (BundleCustomRoleSetData.data.roles.Count > 0)
            {
                for (int i = 0; i < BundleCustomRoleSetData.data.roles.Count; i++)
                {
                    BundleCustomRole bundleCustomRole = BundleCustomRoleSetData.data.roles[i];
                    if (bundleCustomRole.version < 2)
                    {
                        bundleCustomRole.yachiColor = new Color(1, 1, 1, 1);
                        bundleCustomRole.zuiOutlineColor = new Color(0.3686275f,0.2235294f,0.2235294f,1);
                        bundleCustomRole.zuiOutlineWidth = 0.1f;

                        bundleCustomRole.version = 2;
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// Loads every role dataset from JSON. RestRoleType runs right after its data is loaded,
        /// and the version upgrade runs after bundle data exists. It then preloads prefabs for
        /// default entries that are neither downloadable nor blocked by split menu mode. The MToon
        /// shader asset is loaded, and the return value is discarded. Role names must be unique,
        /// since Dictionary.Add throws on a repeated key.
        /// </summary>
        public static void InitRoles()
        {
            if (defaultRoles.Count == 0)
            {
                Default3dRoleSetData.Json2Instance();

                DefaultDownloadRoleSetData.DownloadJson2Instance();

                BundleCustomRoleSetData.Json2Instance();

                //重写定制角色数据里角色类型
                BundleCustomRoleSetData.data.RestRoleType();

                DefaultLive2DRoleData.Json2Instance();

                DefaultVRMRoleData.Json2Instance();

                CheckCustomDefaultVersion();

                AssetsManager.LoadAsset<Shader>("mtoon", "MToon.shader");

                for (int i = 0; i < DefaultDownloadRoleSetData.data.roles.Count; i++)
                {
                    DefaultDownloadRole defaultRole = DefaultDownloadRoleSetData.data.roles[i];
                    if (defaultRole.IsDownloadRes())
                    {
                        continue;
                    }
                    else
                    {
                        // In split menu mode no built-in prefab is preloaded; ActiveDefaultByIndex
                        // loads it on first use instead.
                        if (AppMain.GetInstance().IsSplit && AppMain.GetInstance().IsSplitMenu)
                        {
                            continue;
                        }
                        else
                        {
                            if (defaultRole.roleType == RoleType.Default)
                            {
                                var tempDefaultRole = Default3dRoleSetData.data.roles.Find(default3dRole => default3dRole.name.Equals(defaultRole.name));
                                if (tempDefaultRole != null)
                                {
                                    defaultRoles.Add(defaultRole.name, AssetsManager.LoadAsset<GameObject>(tempDefaultRole.GetBundlePath, "model.prefab"));
                                }
                            }
                        } 
                    }
                }

                CustomRoleData.Json2Instance();

                CustomRoleData.RestRoleType();

                TalkingHeadManager.Json2Instance();
                TalkingHeadManager.Json2InstanceLibsInfo();

                Live2DRoleData.Json2Instance();

                VRMRoleData.Json2Instance();

                MMDActionData.Json2Instance();
            }
        }

        /// <summary>
        /// Releases the VRM importer and its resources first, then destroys the role object and the
        /// talking-head input image. It also releases the Live2D loader when curType is Live2D.
        /// Finally it writes an empty cache, which saves and may trigger a gift-validity message.
        /// </summary>
        public static void DestroyCurRole()
        {
            if (vrmContext != null)
            {
                vrmContext.DestroyRootAndResources();
                vrmContext = null;
            }

            if (roleCurrent != null)
            {
                GameObject.DestroyImmediate(roleCurrent);
                roleCurrent = null;

                if (TalkingHeadHandler.Instance != null)
                {
                    TalkingHeadHandler.Instance.DestoyInputImage();
                }
            }

            if (curType == RoleType.Live2D)
            {
                Live2DRoleLoader.release();
            }

            SetSceneCacheData(TabIndex.Tab_Null, RoleType.Null, "", "");
        }

        /// <summary>
        /// Destroys the role object, empties the cache and restores the role saved by
        /// ActiveEditRole. roleCurrent keeps its reference, but Unity's null check reads it as null
        /// afterwards.
        /// </summary>
        public static void Clear()
        {
            GameObject.DestroyImmediate(roleCurrent);
            SetSceneCacheData(TabIndex.Tab_Null, RoleType.Null, "", "");
            ActiveTemp();
        }

        //指定角色是否加载
        public static void SetRoleVisible(bool visible)
        {
            // Only false has an effect: it destroys the role object but leaves the cache,
            // vrmContext and skin_ as they were.
            if (roleCurrent != null)
            {
                if (visible == false)
                {
                    GameObject.DestroyImmediate(roleCurrent);
                }
            }
        }

        /// <summary>
        /// Names are listed in blend-shape index order, so a name's position here is the index
        /// setExp expects.
        /// </summary>
        public static List<string> getExpNames()
        {
            if (skin)
            {
                List<string> list = new List<string>();
                Mesh mesh = skin.sharedMesh;
                if (mesh != null)
                {
                    for (int i = 0; i < mesh.blendShapeCount; i++)
                    {
                        list.Add(mesh.GetBlendShapeName(i));
                    }
                }
                return list;
            }
            return new List<string>();
        }

        /// <summary>
        /// Weights come from the renderer in the same index order as getExpNames.
        /// </summary>
        public static List<float> getExpValues()
        {
            if (skin)
            {
                List<float> list = new List<float>();
                Mesh mesh = skin.sharedMesh;
                if (mesh != null)
                {
                    for (int i = 0; i < mesh.blendShapeCount; i++)
                    {
                        list.Add(skin.GetBlendShapeWeight(i));
                    }
                }
                return list;
            }
            return new List<float>();
        }

        /// <summary>
        /// Index is a blend-shape index on the lazily found skin renderer; without such a renderer
        /// the call does nothing.
        /// </summary>
        public static void setExp(int index, float value)
        {
            if (skin)
            {
                skin.SetBlendShapeWeight(index, value);
            }
        }

        /// <summary>
        /// Switches to an editing role built from the "波兔" prefab, which must already be in
        /// defaultRoles or the lookup throws. The cached type, id and tab are copied into the temp
        /// fields before DestroyCurRole empties the cache, so ActiveTemp or Clear can restore them.
        /// The cache is left empty while editing.
        /// </summary>
        public static void ActiveEditRole()
        {
            if (defaultRoles.Count == 0)
            {
                InitRoles();
            }

            // 把当前角色缓存起来，以便还原
            tempType = (RoleType)SceneData.data.cache.roleType;
            tempIndex = SceneData.data.cache.roleIndex;
            tempTable = (TabIndex)SceneData.data.cache.tabIndex;

            DestroyCurRole();
            roleCurrent = UnityEngine.Object.Instantiate(defaultRoles["波兔"]) as GameObject;
            SetSceneCacheData(TabIndex.Tab_Null, RoleType.Null, "", "");
        }

        public static void Live2DCalibrateModel(DriveSettings data)
        {
            // Requires roleCurrent to have at least one child. It copies eye, brow and mouth
            // calibration from the shared Live2D settings to the model's drive.
            live2Ddrive live2d = roleCurrent.transform.GetChild(0).GetComponent<live2Ddrive>();
            if (live2d != null)
            {
                live2d.eyeLeft = data.eyeLeft;
                live2d.eyeRight = data.eyeRight;
                live2d.browLeft = data.browLeft;
                live2d.browRight = data.browRight;
                live2d.mouthX = data.mouthX;
                live2d.mouthY = data.mouthY;
            }
        }
        public static void Live2DPhysicsApply(float val)
        {
            // Sets the physics controller's customScale on the model under roleCurrent; this is
            // the value role.physics supplies in InternalActiveLive2D.
            Live2D.Cubism.Framework.Physics.CubismPhysicsController live2d = roleCurrent.transform.GetChild(0).GetComponent<Live2D.Cubism.Framework.Physics.CubismPhysicsController>();
            if (live2d != null)
            {
                live2d.customScale = val;
            }
        }

        //自定义角色模型参数控制应用
        /// <summary>
        /// 自定义角色模型参数
        /// </summary>
        /// <param name="customRole"></param>
        public static void ParamApplyModel(CustomRole customRole)
        {
            // A role with no parameter sets receives the default set, which also becomes curParam.
            // If modelParams is null, only curParam changes and the lookup below is skipped.
            if (customRole.modelParams == null || customRole.modelParams.Count == 0)
            {
                ModelParam mp = ParamData.Json2Instance_default();
                if (mp != null)
                {
                    customRole.curParam = mp.name;
                    customRole.modelParams?.Add(mp);
                }
            }

            if (roleCurrent != null)
            {
                //风力控制
                WindEffect wind = roleCurrent.GetComponent<WindEffect>();
                if (wind != null)
                {
                    wind.windStrength = customRole.windStrength;
                }
                //参数控制
                var handlers = roleCurrent.GetComponentsInChildren<VirtualArchorHandler>();
                foreach (var handler in handlers)
                {
                    // The implicit bool check skips destroyed components.
                    if (handler)
                    {
                        handler.isFbRole = customRole.IsFaceBuild;

                        handler.isFbMale = customRole.isMale;
                        handler.outlineColor = customRole.skinColor;
                        handler.outlineWidth = customRole.skinWidth;
                        handler.mouthColor = customRole.mouthColor;
                        handler.mouthType = customRole.mouthType;
                        handler.yachiColor = customRole.yachiColor;
                        handler.yachiType = customRole.yachiType;
                        handler.yachiSize = customRole.yachiSize;

                        handler.zuiOutlineWidth = customRole.zuiOutlineWidth;
                        handler.zuiOutlineColor = customRole.zuiOutlineColor;

                        if (customRole.modelParams != null)
                        {
                            // curParam selects a set by name; the first set with that name wins,
                            // and no match leaves the handler's shape values as they were.
                            ModelParam modelParam = customRole.modelParams.Find(f => f.name == customRole.curParam);
                            if (modelParam != null)
                            {
                                handler.shape = modelParam.hair_1;
                                handler.velocity = modelParam.hair_2;
                                // mouth_1 is split by sign across two fields. For -0.4 the first
                                // gets 0.4 and the second 0; for 0.3 they get 0 and 0.3; 0 sets
                                // both to 0.
                                handler.xiaozui = modelParam.mouth_1 < 0 ? -modelParam.mouth_1 : 0;
                                handler.dazui = modelParam.mouth_1 > 0 ? modelParam.mouth_1 : 0;
                                handler.jawopen = modelParam.jawopen;
                                handler.degree = modelParam.mouth_2;
                                handler.tgmoxingzhi = modelParam.mouth_3;
                                handler.moxingzhi = modelParam.mouth_4;

                                // Several handler fields share one source: rotateLR feeds both yaw
                                // fields, swingLR both roll fields, jawopen also feeds jawYMax and
                                // mouth_2 also feeds jawXBias.
                                handler.yaw_zuocelian = modelParam.rotateLR;
                                handler.yaw_youcelian = modelParam.rotateLR;
                                handler.roll_zuowaitou = modelParam.swingLR;
                                handler.roll_youwaitou = modelParam.swingLR;
                                handler.pitch_ditou = modelParam.leanForward;
                                handler.picch_yangtou = modelParam.leanBack;
                                handler.hipFlex = modelParam.hipFlex;
                                handler.spineFlex = modelParam.spineFlex;
                                handler.chestFlex = modelParam.chestFlex;
                                handler.neckFlex = modelParam.neckFlex;
                                handler.headFlex = modelParam.headFlex;

                                handler.jawYMax = modelParam.jawopen;
                                handler.jawXBias = modelParam.mouth_2;
                                handler.jawYBias = modelParam.jawYBias;
                                handler.jawXGain = modelParam.jawYGain;
                                handler.jawYGain = modelParam.jawYGain;

                                handler.browBiasLeft = modelParam.browBias;
                                handler.browBiasRight = modelParam.browBias;
                                handler.browGain = modelParam.browGain;
                            }
                        }
                    }
                }
            }

        }
        /// <summary>
        /// 自定义角色模型参数
        /// </summary>
        /// <param name="param"></param>
        public static void ParamApplyModel(ModelParam param)
        {
            if (roleCurrent != null && param != null)
            {
                //参数控制
                var handlers = roleCurrent.GetComponentsInChildren<VirtualArchorHandler>();
                foreach (var handler in handlers)
                {
                    if (handler)
                    {
                        handler.shape = param.hair_1;
                        handler.velocity = param.hair_2;
                        handler.xiaozui = param.mouth_1 < 0 ? -param.mouth_1 : 0;
                        handler.dazui = param.mouth_1 > 0 ? param.mouth_1 : 0;
                        handler.jawopen = param.jawopen;
                        handler.degree = param.mouth_2;
                        handler.tgmoxingzhi = param.mouth_3;
                        handler.moxingzhi = param.mouth_4;

                        handler.yaw_zuocelian = param.rotateLR;
                        handler.yaw_youcelian = param.rotateLR;
                        handler.roll_zuowaitou = param.swingLR;
                        handler.roll_youwaitou = param.swingLR;
                        handler.pitch_ditou = param.leanForward;
                        handler.picch_yangtou = param.leanBack;
                        handler.hipFlex = param.hipFlex;
                        handler.spineFlex = param.spineFlex;
                        handler.chestFlex = param.chestFlex;
                        handler.neckFlex = param.neckFlex;
                        handler.headFlex = param.headFlex;

                        handler.jawYMax = param.jawopen;
                        handler.jawXBias = param.mouth_2;
                        handler.jawYBias = param.jawYBias;
                        handler.jawXGain = param.jawYGain;
                        handler.jawYGain = param.jawYGain;

                        handler.browBiasLeft = param.browBias;
                        handler.browBiasRight = param.browBias;
                        handler.browGain = param.browGain;
                    }
                }
            }
        }

        /// <summary>
        /// 获取到的面部参数
        /// </summary>
        public static void RegularCustomRoleWithDriver()
        {
            //眉毛
            float[] arChTrackingArray = PelsaNia.PelsaNiaHandler.GetInstance().CurFace.expressions_before;
            // Brow bias per side is that side's tracking value minus the mean of two other
            // entries. For example, [0]=0.6, [2]=0.2 and [3]=0.4 give 0.6 - 0.3 = 0.3 for the left
            // side. mouth_2 is the sum of entries 43 and 44 minus the sum of 29 and 30, and
            // jawYBias is entry 24 as is.
            float browBiasLeft = arChTrackingArray[0] - (arChTrackingArray[3] + arChTrackingArray[2]) * 0.5f;
            float browBiasRight = arChTrackingArray[1] - (arChTrackingArray[4] + arChTrackingArray[2]) * 0.5f;

            //嘴型
            float mouth_2 = (arChTrackingArray[43] + arChTrackingArray[44]) * 1.0f - (arChTrackingArray[29] + arChTrackingArray[30]) * 1.0f;
            //嘴伸展
            float jawYBias = arChTrackingArray[24];

            // Captured once; the comparisons below use it to find the role currently on screen.
            SceneCache scenCache = SceneData.data.cache;
            // Overwrites the first parameter set of every custom role with the measured values.
            // The result is applied live only to the role on screen, and then the data is saved
            // and the other process is asked to reload it.
            if (CustomRoleData.data.roles.Count > 0)
            {
                foreach (var item in CustomRoleData.data.roles)
                {
                    ModelParam modelParam = item.modelParams.First();
                    // Both sides are averaged into one value. Left 0.3 and right 0.1 give 0.2.
                    modelParam.browBias = (browBiasLeft + browBiasRight) * 0.5f;
                    modelParam.mouth_2 = mouth_2;
                    modelParam.jawYBias = jawYBias;

                    if (scenCache != null)
                    {
                        if (scenCache.roleType == (int)RoleType.Custom && scenCache.roleIndex == item.id)
                        {
                            // Applies the first set, whatever curParam names.
                            ParamApplyModel(modelParam);
                        }
                    }
                }
                CustomRoleData.Instance2Json();

                CdMsg.ProcessSender.Instance.DoProcessCall(new CdMsg.FunCall()
                {
                    Namespace = "AppMain",
                    className = "CustomRoleData",
                    MethodName = "Json2Instance"
                });
            }

            // Same pass over bundle custom roles. The on-screen match also requires the cached
            // type to be Custom.
            if (BundleCustomRoleSetData.data.roles.Count > 0)
            {
                foreach (var item in BundleCustomRoleSetData.data.roles)
                {
                    ModelParam modelParam = item.modelParams.First();
                    modelParam.browBias = (browBiasLeft + browBiasRight) * 0.5f;
                    modelParam.mouth_2 = mouth_2;
                    modelParam.jawYBias = jawYBias;

                    if (scenCache != null)
                    {
                        if (scenCache.roleType == (int)RoleType.Custom && scenCache.roleIndex == item.id)
                        {
                            ParamApplyModel(modelParam);
                        }
                    }
                }
                BundleCustomRoleSetData.Instance2Json();

                CdMsg.ProcessSender.Instance.DoProcessCall(new CdMsg.FunCall()
                {
                    Namespace = "AppMain",
                    className = "BundleCustomRoleSetData",
                    MethodName = "Json2Instance"
                });
            }
        }

        /// <summary>
        /// Renders the scene once from a temporary camera at pos and rot into a 512x512 temporary
        /// texture. The texture is written to path through LoadUtils, and the camera is then
        /// destroyed.
        /// </summary>
        public static void genIcon(string path, Vector3 pos, Vector3 rot, bool ortho = true, float orthoSize = 5f)
        {
            GameObject camObj = new GameObject("iconCamera");
            Camera cam = camObj.AddComponent<Camera>();
            cam.transform.position = pos;
            cam.transform.eulerAngles = rot;

            cam.clearFlags = CameraClearFlags.SolidColor;
            cam.orthographic = ortho;
            cam.orthographicSize = orthoSize;

            // A negative near plane lets an orthographic camera also draw geometry slightly behind
            // its position.
            cam.nearClipPlane = ortho ? -2.7f : 0.1f;
            cam.farClipPlane = 200f;

            cam.rect = new Rect(0, 0, 1, 1);

            RenderTexture rt = RenderTexture.GetTemporary(512, 512);
            cam.targetTexture = rt;
            cam.Render();
            cam.targetTexture = null;
            LoadUtils.OutputRt(rt, path);

            GameObject.DestroyImmediate(camObj);
        }

        /// <summary>
        /// Crops a centred square whose side equals the screen height, scales it to 256x256 and
        /// saves it. On 1920x1080, x = 960 - 540 = 420 and the square is 1080 wide. When the screen
        /// is taller than wide, x is negative.
        /// </summary>
        public static void genIconScreenCenter(string path)
        {
            Rect rect = new Rect();
            {
                rect.x = Screen.width / 2 - Screen.height / 2;
                rect.y = 0;
                rect.width = Screen.height;
                rect.height = Screen.height;
            }

            RenderTexture rt = RenderTexture.GetTemporary(Screen.width, Screen.height);
            ScreenCapture.CaptureScreenshotIntoRenderTexture(rt);
            // ReadPixels reads from the active render texture, so the capture must be made active
            // first.
            RenderTexture.active = rt;

            Texture2D tex = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.ARGB32, false);
            tex.ReadPixels(rect, 0, 0);
            tex.Apply();
            RenderTexture.active = null;
            // The image is flipped vertically before scaling and saving.
            Texture2D tex1 = LoadUtils.VerticalFlipTexture(tex);
            TextureScale.Bilinear(tex1, 256, 256);
            LoadUtils.saveTexture(tex1, path);

            GameObject.Destroy(tex);
            GameObject.Destroy(tex1);
        }

        public static GameObject GetCurRole()
        {
            if (roleCurrent == null)
            {
                return null;
            }
            else
            {
                return roleCurrent;
            }
        }

        /// <summary>
        /// Returns the saved camera view for the cached role id. It fails when no role object
        /// exists, no id is cached, no RoleTransJson data is loaded or no entry matches; trans is
        /// then a new, empty RoleTrans.
        /// </summary>
        public static bool GetCurRolePlayerTrans(out RoleTrans trans)
        {
            trans = new RoleTrans();
            if (roleCurrent != null)
            {
                if (!string.IsNullOrEmpty(SceneData.data.cache.roleIndex))
                {
                    if (RoleTransJson.data != null)
                    {
                        int index = RoleTransJson.data.roleTranss.FindIndex((RoleTrans f) => f.id == SceneData.data.cache.roleIndex);
                        if (index != -1)
                        {
                            trans = RoleTransJson.data.roleTranss[index];
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Height depends on the cached type. Default roles use vrmDrive if present, otherwise
        /// DefaultRoleDrive scaled by the root's world Y scale. Live2D uses canvas height divided
        /// by pixels per unit, so 2000 and 100 give 20. VRM uses vrmDrive. Any other type,
        /// including MMD and Custom, returns 0.
        /// </summary>
        public static float GetCurRoleHeight()
        {
            if (roleCurrent == null)
            {
                return 0;
            }
            else
            {
                //默认角色类型模型高度获取
                if (SceneData.data.cache.roleType == (int)RoleType.Default)
                {
                    vrmDrive vDrive = roleCurrent.GetComponent<vrmDrive>();
                    if (vDrive != null)
                    {
                        return vDrive.GetRoleHeight();
                    }

                    DefaultRoleDrive dDrive = roleCurrent.GetComponent<DefaultRoleDrive>();
                    if (dDrive != null)
                    {
                        return dDrive.GetRoleHeight() * roleCurrent.transform.lossyScale.y;
                    }
                }
                //2D角色模型高度获取
                else if (SceneData.data.cache.roleType == (int)RoleType.Live2D)
                {
                    live2Ddrive live2D = roleCurrent.transform.GetChild(0).GetComponent<live2Ddrive>();
                    if (live2D != null)
                    {
                        return (live2D._canvasInformation.CanvasHeight / live2D._canvasInformation.PixelsPerUnit);
                    }
                }
                //VRM角色模型高度获取
                else if (SceneData.data.cache.roleType == (int)RoleType.VRM)
                {
                    vrmDrive vDrive = roleCurrent.GetComponent<vrmDrive>();
                    if (vDrive != null)
                    {
                        return vDrive.GetRoleHeight();
                    }
                }
                return 0;
            }
        }

        public static bool GetCurRoleMeshBorders(out Bounds bounds)
        {
            if (roleCurrent == null)
            {
                bounds = new Bounds();
                return false;
            }
            else
            {
                // Returns true whenever a role object exists; the bounds come from the shared
                // GameObjectUtility.
                bounds = GameObjectUtility.Instance.GetBounds(roleCurrent, true);
                return true;
            }
        }

        /// <summary>
        /// 保存当前角色镜头变换矩阵
        /// </summary>
        public static void SaveRolePlayerPos()
        {
            // Views are stored under the cached roleIndex. An empty string passes this check, but
            // DestroyCurRole only empties it after nulling roleCurrent.
            if (roleCurrent == null || SceneData.data.cache.roleIndex == null)
            {
                return;
            }
            int index = RoleTransJson.data.roleTranss.FindIndex((RoleTrans f) => f.id == SceneData.data.cache.roleIndex);

            if (ViewInteractive.GetInstance() == null)
                return;
            // Talking heads get a centred default entry once; an existing entry is left unchanged
            // here.
            if (SceneData.data.cache.roleType == (int)RoleType.TALKINGHEAD)
            {
                if (index == -1)
                {
                    RoleTransJson.data.AddItem(SceneData.data.cache.roleIndex,
                        new Vector3(Screen.width / 2 - TalkHeadRawImg.BASE_WIDTH / 2, -(Screen.height / 2 - TalkHeadRawImg.BASE_HEIGHT / 2)),
                        Vector3.zero,
                        1, 1);
                }
            }
            else
            {
                GameObject cam = ViewInteractive.GetInstance().vCam;
                float viewSize = ViewInteractive.GetInstance().vOrtSize;

                // Other roles store the virtual camera's position, angles and orthographic size,
                // updating an existing entry or adding a new one.
                if (index != -1)
                {
                    RoleTransJson.data.roleTranss[index].playerPos = cam.transform.position;
                    RoleTransJson.data.roleTranss[index].playerAng = cam.transform.eulerAngles;
                    RoleTransJson.data.roleTranss[index].playerSize = viewSize;
                }
                else
                {
                    RoleTransJson.data.AddItem(SceneData.data.cache.roleIndex, cam.transform.position, cam.transform.eulerAngles, viewSize, 1);
                }
            }
        }

        /// <summary>
        /// 复制当前角色镜头变换
        /// </summary>
        public static void CopyRolePlayerPos()
        {
            if (ViewInteractive.GetInstance() == null)
                return;

            Vector3 pos = ViewInteractive.GetInstance().vCam.transform.position;
            Vector3 ang = ViewInteractive.GetInstance().vCam.transform.eulerAngles;
            float size = ViewInteractive.GetInstance().vOrtSize;

            // The role type is copied with the view so PasteRolePlayerPos can refuse it on an
            // incompatible target.
            RoleTransJson.clipboardData.type = ((RoleType)SceneData.data.cache.roleType);
            RoleTransJson.clipboardData.roletrans.playerPos = pos;
            RoleTransJson.clipboardData.roletrans.playerAng = ang;
            RoleTransJson.clipboardData.roletrans.playerSize = size;
        }

        /// <summary>
        /// 粘贴到当前角色上
        /// </summary>
        public static void PasteRolePlayerPos()
        {
            if (ViewInteractive.GetInstance() == null)
                return;

            // Views copied from Default, VRM or MMD are refused on Custom, Live2D,
            // PIANLAN_TEMPLATE and TALKINGHEAD targets. Views from any other type, including an
            // empty clipboard of type Null, are refused on Default, VRM and MMD. Other pairs, such
            // as a 3D view onto WELTERIA, are applied through SetView.
            RoleType info = (RoleType)SceneData.data.cache.roleType;
            if ((RoleTransJson.clipboardData.type == RoleType.Default ||
                RoleTransJson.clipboardData.type == RoleType.VRM ||
                RoleTransJson.clipboardData.type == RoleType.MMD))
            {
                if (info == RoleType.Custom
                    || info == RoleType.Live2D
                    || info == RoleType.PIANLAN_TEMPLATE
                    || info == RoleType.TALKINGHEAD)
                {
                    Debug.Log("发送粘贴失败");
                    CdMsg.ProcessSender.Instance.DoProcessCall(new CdMsg.FunCall()
                    {
                        Namespace = "",
                        className = "PanelWindowView",
                        MethodName = "PasteFailMessage",
                    });
                    return;

                }
            }
            else
            {
                if (info == RoleType.Default
                    || info == RoleType.VRM
                    || info == RoleType.MMD)
                {
                    Debug.Log("发送粘贴失败");
                    CdMsg.ProcessSender.Instance.DoProcessCall(new CdMsg.FunCall()
                    {
                        Namespace = "",
                        className = "PanelWindowView",
                        MethodName = "PasteFailMessage",
                    });
                    return;
                }
            }

            ViewInteractive.GetInstance().SetView(RoleTransJson.clipboardData.roletrans);
        }

        public static void CheckPosClipBoard()
        {
            // Tells the other process through shared memory whether a copied view exists: "0" for
            // empty, "1" otherwise.
            if (RoleTransJson.clipboardData.type == RoleType.Null)
            {
                MemoryMapper.WriteString("0");
            }
            else
            {
                MemoryMapper.WriteString("1");
            }
        }

        public static void GenCustomHumanFaceTex(string src_path, string tar_path, string face_name, string eye_name, string mouth_name, string nose_name, string brow_name)
        {
            Debug.Log("src_path:" + src_path);
            Debug.Log("tar_path:" + tar_path);
            Debug.Log("face_name:" + face_name);
            Debug.Log("eye_name:" + eye_name);
            Debug.Log("mouth_name:" + mouth_name);
            Debug.Log("nose_name:" + nose_name);
            Debug.Log("brow_name:" + brow_name);
            // The SDK writes its status text into this 1024-byte buffer, and the text is decoded
            // as UTF-8. Any reply without "success" is only logged; nothing is returned or thrown.
            int len = 1024;
            byte[] retInfo = new byte[len];

            PelsaNia.PelsaNiaHandler.GetInstance().SDK.GetFaceTex(src_path, tar_path, face_name, eye_name, mouth_name, nose_name, brow_name, retInfo);
            string info = DataDefine.ConvertUTF8ToUnicodeString(retInfo);
            if (!info.Contains("success"))
            {
                Debug.LogError("get_face_tex Error:" + info);
            }
        }

        private static void OnRoleSelChanged()
        {
            PelsaNia.PelsaNiaHandler.GetInstance().SetRotDelta(false);
        }

        public static void GetCurTypeName()
        {
            // Writes curType's enum name to shared memory for the other process to read.
            MemoryMapper.WriteString(curType.ToString());
        }

        /// <summary>
        /// Is3DRoleType reports Default, VRM and MMD as 3D. Custom, Live2D, WELTERIA, TALKINGHEAD
        /// and unknown types all report false.
        /// </summary>
        public static bool Is3DRoleType(RoleType roleType)
        {
            switch (roleType)
            {
                //只要有一个2D角色 就不支持开启延迟
                case RoleType.Custom:
                case RoleType.Live2D:
                case RoleType.WELTERIA:
                case RoleType.TALKINGHEAD:
                    return false;
                case RoleType.Default:
                case RoleType.VRM:
                case RoleType.MMD:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Resolves a role record from text inputs; unparsable numbers become 0 and an unparsable
        /// flag becomes false. Default roles resolve the download id the same way ActiveDefault
        /// does, then follow ext or name to the linked Custom, Live2D or VRM record. They fall back
        /// to the download entry itself when nothing links or the type is not listed. Non-default
        /// roles are found by raw id in their own lists. Type names not listed, such as MMD, return
        /// null.
        /// </summary>
        public static BaseRoleJson FindRoleByTypeAndId(string roleType, string strRoleId, string strIsDefault)
        {
            // A non-numeric strRoleId gives 0, so with the flag true it matches downloadId 0 or
            // else falls back to position 0.
            int.TryParse(strRoleId, out int roleId);
            bool.TryParse(strIsDefault, out bool bIsDefault);

            BaseRoleJson baseRoleJson = null;

            if (bIsDefault)
            {
                int tempIndex = -1;
                DefaultDownloadRole defRole;

                for (int i = 0; i < DefaultDownloadRoleSetData.data.roles.Count; i++)
                {
                    if (DefaultDownloadRoleSetData.data.roles[i].downloadId.Equals(roleId))
                    {
                        tempIndex = i;
                        break;
                    }
                }

                if (tempIndex < 0 && (roleId >= 0 && roleId < DefaultDownloadRoleSetData.data.roles.Count))
                {
                    tempIndex = roleId;
                }

                // An id that neither matches nor fits as a position leaves defRole null, and null
                // is returned.
                defRole = tempIndex >= 0 ? DefaultDownloadRoleSetData.data.roles[tempIndex] : null;
                if (defRole != null)
                {
                    if (roleType == RoleType.Default.ToString())
                    {
                        baseRoleJson = defRole;
                    }
                    else if (roleType == RoleType.Custom.ToString())
                    {
                        //BundleCustomRoleSetData下载都是使用拓展id 所以先查找
                        if (BundleCustomRoleSetData.data.FindRole(defRole.ext, out CustomRole tempRole) || BundleCustomRoleSetData.data.FindRoleByName(defRole.name, out tempRole))
                        {
                            baseRoleJson = tempRole;
                        }
                    }
                    else if (roleType == RoleType.Live2D.ToString())
                    {
                        if (DefaultLive2DRoleData.data.FindRoleById(defRole.ext, out DefaultLive2DRole live2dRole) || DefaultLive2DRoleData.data.FindRoleByName(defRole.name, out live2dRole))
                        {
                            baseRoleJson = live2dRole;
                        }
                    }
                    else if (roleType == RoleType.VRM.ToString())
                    {
                        if (DefaultVRMRoleData.data.FindRoleById(defRole.ext, out DefaultVRMRole vRMRole) || DefaultVRMRoleData.data.FindRoleByName(defRole.name, out vRMRole))
                        {
                            baseRoleJson = vRMRole;
                        }
                    }

                    //拓展id 不存在 使用嵌入的 index/id
                    if (baseRoleJson == null)
                    {
                        baseRoleJson = defRole;
                    }
                }

            }
            else
            {
                //平练
                if (roleType == RoleType.WELTERIA.ToString())
                {
                    // WELTERIA and Custom roles share CustomRoleData and are looked up by the raw
                    // string id.
                    baseRoleJson = CustomRoleData.data.FindRole(strRoleId);
                }
                else if (roleType == RoleType.Custom.ToString())
                {
                    baseRoleJson =  CustomRoleData.data.FindRole(strRoleId);
                }
                else if (roleType == RoleType.Live2D.ToString())
                {
                    baseRoleJson = Live2DRoleData.data.roles.Find(f => f.id == strRoleId);
                }
                else if (roleType == RoleType.VRM.ToString())
                {
                    baseRoleJson = VRMRoleData.data.roles.Find(f => f.id == strRoleId);
                }
            }
            return baseRoleJson;
        }
    }
}
