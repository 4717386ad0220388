/*
 * Drops gift sprites from above the avatar as 2D physics objects, both when live gifts arrive and
 * when a drop is triggered locally. GiftDropHandler is a scene singleton set in Awake. Each
 * DropGift overload checks the live config and DropEnable, prepares the current role once through
 * TryToInitData, then starts the EmitItem coroutine. TryToInitData has EmitterConfig record the
 * role type and PhysicsConfig add a collider, a joint and body settings. Remote gifts are counted
 * per combo key in GiftCache, and only whole multiples of a config's triggerThreshold turn into
 * drops. The drop point is recomputed every FixedUpdate from the main camera, and EmitItem spawns
 * around it from a sprite cache, capping tracked objects at 500.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Drawing;
using System;
using System.Collections.Generic;
using UnityEngine.Networking;

namespace GiftDrop
{
    /// <summary>
    /// Controls where and how fast gifts spawn. UpdateDropPoint makes m_drop_point.x follow the
    /// main camera; y and z keep their start values. Until Init runs, m_type holds the enum's
    /// default value.
    /// </summary>
    [System.Serializable]
    public class EmitterConfig
    {
        /// <summary>
        /// Reference size for the horizontal offset; the orthographic branch divides it by the
        /// camera's own orthographicSize.
        /// </summary>
        private const float gift_drop_camera_orthographicSize = 4f;
        /// <summary>
        /// Half-width of the spawn band: EmitItem adds a random offset in [-m_width, m_width] to
        /// the drop point's x.
        /// </summary>
        public float m_width = 1f;
        /// <summary>
        /// Spawns per second within one EmitItem run, since the wait between items is 1 / m_rate.
        /// With 200 the wait is 0.005 s, but a coroutine resumes at most once per frame, so high
        /// rates are bounded by the frame rate.
        /// </summary>
        public float m_rate = 200f;
        /// <summary>
        /// Multiplied with each config's giftScale after the sprite has been normalised to a
        /// 512-pixel width.
        /// </summary>
        public float m_gift_base_scale = 0.25f;
        /// <summary>
        /// Passed to GiftParticle.Init together with the config's giftExistTime.
        /// </summary>
        public float m_destroy_time = 3;
        /// <summary>
        /// Not serialized, so it always starts at (0, 8, 0) rather than a saved value.
        /// </summary>
        [NonSerialized] public Vector3 m_drop_point = Vector3.up * 8;
        private AppMain.RoleType m_type;

        public void Init(AppMain.RoleType type)
        {
            m_type = type;
        }

        /// <summary>
        /// Talking-head roles always drop at x = 0. For other roles x mirrors the camera's
        /// horizontal position. Orthographic cameras use -camX * 4 / orthographicSize, so a camera
        /// at x = 2 with size 8 gives -1. Perspective cameras use -x * 4 * fieldOfView / z of the
        /// camera position taken through worldToCameraMatrix.
        /// </summary>
        public void UpdateDropPoint()
        {
            if (m_type.Equals(AppMain.RoleType.TALKINGHEAD))
            {
                m_drop_point.x = 0;
            }
            else
            {
                var worldToCameraMat = Camera.main.worldToCameraMatrix;
                //相机坐标系中的点
                Vector3 cam_root_pos = worldToCameraMat * Camera.main.transform.position;
                
                //【多摄像机】当涂模式是个例外
                if (Camera.main.orthographic)
                {
                    m_drop_point.x = -Camera.main.transform.position.x * gift_drop_camera_orthographicSize / Camera.main.orthographicSize;
                }
                else
                {
                    m_drop_point.x = -cam_root_pos.x * gift_drop_camera_orthographicSize * Camera.main.fieldOfView / cam_root_pos.z;
                }
            }
        }
    }
    /// <summary>
    /// Prepares the role GameObject for gift collisions and can switch its simulation on and off.
    /// Init needs a Rigidbody2D already on the role, because it fetches one rather than adding it.
    /// </summary>
    [System.Serializable]
    public class PhysicsConfig
    {
        public bool m_shakeable = true;
        public float m_max_force = 800;
        /// <summary>
        /// Adds RoleCollider and a RelativeJoint2D with no connected body, which ties the role to
        /// the world. The joint pulls the role back toward a zero offset with at most m_max_force,
        /// so gifts can push it a little before it returns. Rotation is frozen and maxTorque is 0,
        /// so only position is corrected. Talking heads become kinematic and stay still; 3D role
        /// types get a softer correction (0.3) and mass 10.
        /// </summary>
        public void Init(GameObject role_go, AppMain.RoleType roleType)
        {
            // add colliders
            role_go.AddComponent<RoleCollider>();
            // add relative joint
            RelativeJoint2D relative_joint = role_go.AddComponent<RelativeJoint2D>();
            Rigidbody2D body = role_go.GetComponent<Rigidbody2D>();
            relative_joint.enableCollision = false;
            relative_joint.connectedBody = null;
            relative_joint.maxForce = m_max_force;
            relative_joint.maxTorque = 0;
            relative_joint.correctionScale = 0.8f;
            relative_joint.autoConfigureOffset = false;
            relative_joint.linearOffset = new Vector2(0, 0);
            relative_joint.angularOffset = 0;
            relative_joint.breakForce = float.MaxValue; // set to max to prevent being cut out
            relative_joint.breakTorque = float.MaxValue;
            body.constraints = RigidbodyConstraints2D.FreezeRotation;
            if (roleType.Equals(AppMain.RoleType.TALKINGHEAD))
            {
                m_shakeable = false;
            }
            else
            {
                m_shakeable = true;
            }
            if (m_shakeable)
            {
                body.bodyType = RigidbodyType2D.Dynamic;
            }
            else
            {
                body.bodyType = RigidbodyType2D.Kinematic;
                body.velocity = Vector2.zero;
                body.angularVelocity = 0;
            }
            if (AppMain.RoleManager.Is3DRoleType(roleType))
            {
                relative_joint.correctionScale = 0.3f;
                body.mass = 10;
            }
        }

        /// <summary>
        /// A null role, or one without a Rigidbody2D, is ignored. Switching off also clears the
        /// velocity, so a re-enabled body starts from rest.
        /// </summary>
        public void EnableRolePhysics(GameObject role, bool val)
        {
            if (role == null)
            {
                return;
            }
            var body = role.GetComponent<Rigidbody2D>();
            if (body != null)
            {
                body.simulated = val;
                if (!val)
                {
                    body.velocity = Vector2.zero;
                    body.angularVelocity = 0;
                }
            }
        }
    }
    public class GiftDropHandler : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake by the most recent instance to wake; GetInstance returns null before any
        /// Awake has run.
        /// </summary>
        private static GiftDropHandler s_instance;
        /// <summary>
        /// Cap on spawned gifts tracked in m_DropObjCache; once the list grows past it, EmitItem
        /// destroys the entry at the front.
        /// </summary>
        const int MAX_DROP_OBJ_COUNT = 500;
        public EmitterConfig m_emitter_config;
        public PhysicsConfig m_physics_config;

        public Transform m_container;
        public GameObject m_giftOrigin;
        public GameObject m_giftIconOrigin;

        public static GiftDropHandler GetInstance()
        {
            return s_instance;
        }

        /// <summary>
        /// Returns false when the per-user feature switch is off, or when the current live config
        /// has a gift list but dropping turned off. It also returns false when the scene's role
        /// type is not one of the five listed as allowed. Any exception while reading these globals
        /// is logged and yields false instead of propagating.
        /// </summary>
        public bool DropEnable
        {
            get
            {
                try
                {
                    if (!Config.GlobalConfigData.UserFunEnabled(Config.FuncId.GiftDrop, Login.UserData.Data.user.id))
                    {
                        return false;
                    }
                    var liveGiftConfig = AppMain.LiveConfigData.data.GetCurLiveConfig();
                    if(liveGiftConfig != null)
                    {
                        // A live config without a gift list does not block drops; only one that
                        // has a list and dropEnable false does.
                        if(liveGiftConfig.liveGiftList != null && !liveGiftConfig.dropEnable)
                        {
                            return false;
                        }
                    }
                    switch ((AppMain.RoleType)AppMain.SceneData.data.cache.roleType)
                    {
                        case AppMain.RoleType.Default:
                        case AppMain.RoleType.Custom:
                        case AppMain.RoleType.Live2D:
                        case AppMain.RoleType.VRM:
                        case AppMain.RoleType.WELTERIA:
                            return true;
                        case AppMain.RoleType.MMD:
                        case AppMain.RoleType.TALKINGHEAD:
                        case AppMain.RoleType.PIANLAN_TEMPLATE:
                            return false;
                        default:
                            return false;
                    }
                }
                catch (Exception ex)
                {
                    Debug.Log("[GifDropHandler][DropEnable Exception]" + ex.Message);
                    return false;
                }

            }
        }

        void Awake()
        {
            s_instance = this;
        }

        void FixedUpdate()
        {
            //定时更新掉落点
            m_emitter_config.UpdateDropPoint();
        }


        /// <summary>
        /// Runs only while dropping is enabled. A RoleCollider on the current role marks it as
        /// already prepared, so each role GameObject is set up once and a newly loaded role gets
        /// set up again. Failures are logged and swallowed, so the caller still goes on to start
        /// emitting.
        /// </summary>
        public void TryToInitData()
        {
            if (DropEnable)
            {
                try
                {
                    var role_go = AppMain.RoleManager.GetCurRole();
                    if (role_go.GetComponent<RoleCollider>())
                    {
                        //已经初始化过
                        return;
                    }
                    var roleType = (AppMain.RoleType)AppMain.SceneData.data.cache.roleType;
                    m_emitter_config.Init(roleType);
                    m_physics_config.Init(role_go, roleType);
                }
                catch (Exception ex)
                {
                    Debug.Log("[GifDropHandler][InitDataOnRoleChanged Exception]" + ex.Message);
                    return;
                }

            }
        }

        /// <summary>
        /// 丢默认礼物
        /// </summary>
        public void DropGift()
        {
            if (!DropEnable)
            {
                return;
            }
            TryToInitData();
            // If GetConfig returns null, EmitItem falls back to the default config; avatar drops
            // here show the local user's avatar.
            StartCoroutine(EmitItem(AppMain.GiftDropData.data.GetConfig()));
        }

        public void DropGift(AppMain.GiftDropConfig config)
        {
            if (!DropEnable)
            {
                return;
            }
            TryToInitData();
            // size stays at 1, so exactly dropNum items fall for this config.
            StartCoroutine(EmitItem(config, isLocal: true));
        }


        /// <summary>
        /// Accumulates remote gift counts per key, so a combo split over several messages adds up
        /// toward the trigger threshold.
        /// </summary>
        public GiftCache m_GiftCache = new GiftCache();
        public void DropGift(Gift.MessageSendGiftInfo giftInfo, string giftName)
        {
            var liveGiftConfig = AppMain.LiveConfigData.data.GetCurLiveConfig();
            if(liveGiftConfig == null || liveGiftConfig.liveGiftList == null || !liveGiftConfig.dropEnable)
            {
                return;
            }
            var giftDropConfig = liveGiftConfig.FindDropConfig(giftInfo.data.giftId);
            if (Gift.GiftManager.GetInstance().giftList[giftInfo.data.giftId].payWalletType == 2)
            {
                // free gift
                Debug.Log("[GifDropHandler]free gift！ walletType = " + Gift.GiftManager.GetInstance().giftList[giftInfo.data.giftId].payWalletType.ToString());
                return;
            }
            if (giftDropConfig == null || !giftDropConfig.enable || !liveGiftConfig.ExistGiftId(giftInfo.data.giftId))
            {
                Debug.Log("[GifDropHandler][GiftTypeError] 礼物列表中没有收到的礼物： " + giftName);
                return;
            }
            // Joining comboKey and userId keeps each sender's combo counted apart from other
            // senders.
            string queueKey = giftInfo.data.comboKey + giftInfo.data.userId;
            // Counted before the DropEnable check, so gifts received while dropping is disabled
            // still build toward the threshold. A later message with the same key inside the
            // cache's 3 s window can release them.
            m_GiftCache.Add(queueKey, giftInfo.data.batchSize);
            if (!DropEnable)
            {
                return;
            }

            TryToInitData();
            // GetNum consumes whole thresholds. With triggerThreshold 10 and 25 accumulated, size
            // is 2 and 5 remains for the next message. Below the threshold size is 0 and EmitItem
            // spawns nothing.
            StartCoroutine(EmitItem(giftDropConfig, giftInfo: giftInfo.data, size: m_GiftCache.GetNum(queueKey, giftDropConfig.triggerThreshold), isLocal: false));

        }


        /// <summary>
        /// Follows the remote-gift overload but is keyed by the feed's merge_key and counts
        /// combo_count. gift_id is a string parsed with int.Parse for ExistGiftId, so a non-numeric
        /// id throws FormatException out of this method.
        /// </summary>
        public void DropPriveniaGift(CdMsg.gift_feed giftFeed)
        {
            var liveGiftConfig = AppMain.LiveConfigData.data.GetCurLiveConfig();
            if (liveGiftConfig == null || liveGiftConfig.liveGiftList == null || !liveGiftConfig.dropEnable)
            {
                return;
            }
            var giftDropConfig = liveGiftConfig.FindDropConfig(giftFeed.gift_id);
            if (giftDropConfig == null || !giftDropConfig.enable || !liveGiftConfig.ExistGiftId(int.Parse(giftFeed.gift_id)))
            {
                Debug.Log("[GifDropHandler][GiftTypeError] 礼物列表中没有收到的礼物： " + giftFeed.gift_id);
                return;
            }
            string queueKey = giftFeed.merge_key;
            int num = giftFeed.combo_count;
            m_GiftCache.Add(queueKey, num);
            if (!DropEnable)
            {
                return;
            }

            TryToInitData();

            // isLocal true means avatar drops show the local user's avatar, not the sender's, and
            // giftInfo stays null.
            StartCoroutine(EmitItem(giftDropConfig, size: m_GiftCache.GetNum(queueKey, giftDropConfig.triggerThreshold), isLocal: true));

        }


        /// <summary>
        /// Holds sprites keyed by avatar URL and by texture guid for the handler's lifetime, so
        /// each image is downloaded or loaded only once.
        /// </summary>
        Dictionary<string, Sprite> m_spriteCache = new Dictionary<string, Sprite>();

        List<GameObject> m_DropObjCache = new List<GameObject>(); // list for limit container's children num

        /// <summary>
        /// First makes sure the needed sprites are cached: it downloads the avatar when the config
        /// drops user icons and loads one random gift texture from disk. It then spawns dropNum *
        /// size objects, waiting between each. A non-local call needs giftInfo, because the avatar
        /// URL is read from it.
        /// </summary>
        private IEnumerator EmitItem(AppMain.GiftDropConfig config, Gift.MessageSendGiftItem giftInfo = null, int size = 1, bool isLocal = true)
        {
            if(config == null)
            {
                config = AppMain.GiftDropData.data.GetDefaultConfig();
            }
            string iconURL = isLocal ? Login.UserData.Data.user.avatar : giftInfo.userHeadUrl;
            if (config.dropUserIcon)
            {
                //加载头像
                if (!m_spriteCache.ContainsKey(iconURL))
                {
                    bool isGif = false;
                    // GIF avatars are decoded through System.Drawing, and only the first frame
                    // becomes the sprite.
                    if (iconURL.EndsWith(".gif") || iconURL.EndsWith(".GIF"))
                    {
                        Debug.Log("gift with gif icon");
                        isGif = true;
                    }
                    UnityWebRequest wr = new UnityWebRequest(iconURL);
                    DownloadHandlerTexture texD = new DownloadHandlerTexture(true);
                    wr.downloadHandler = texD;
                    yield return wr.SendWebRequest();
                    // On a network error nothing is cached, so avatar picks in this run spawn
                    // nothing and the next run downloads again.
                    if (!wr.isNetworkError)
                    {
                        Texture2D tex = null;
                        if (isGif)
                        {
                            var stream = new System.IO.MemoryStream(texD.data);
                            var gifImage = System.Drawing.Image.FromStream(stream);
                            var texs = GifTools.Gif2Texture2DList(gifImage);
                            if (texs.Count > 0)
                            {
                                tex = texs[0];
                            }
                        }
                        else
                        {
                            tex = texD.texture;
                        }

                        if (tex != null)
                        {
                            // A centred pivot makes the random rotation spin each gift about its
                            // middle.
                            var sp = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                            m_spriteCache.Add(iconURL, sp);
                        }
                    }
                    else
                    {
                        Debug.Log("Download userHeadIcon failed !");
                    }
                }
            }

            // Only this one randomly chosen texture is loaded before the loop. A later pick in the
            // loop whose sprite was never loaded finds nothing and spawns no object for that slot.
            var texture = config.GetRandomTexture();
            if (!m_spriteCache.ContainsKey(texture.guid))
            {
                Texture2D tex = LoadUtils.loadTexture(texture.filePath, false);
                if (tex != null)
                {
                    var sp = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                    m_spriteCache.Add(texture.guid, sp);
                }
            }
            // A size of 0 runs no iterations; dropNum 5 with size 2 spawns 10 gifts.
            for (int i = 0; i < config.dropNum * size; i++)
            {
                Vector3 position = m_emitter_config.m_drop_point + Vector3.right * UnityEngine.Random.Range(-1.0f, 1.0f) * m_emitter_config.m_width;
                GameObject new_obj = null;
                // Integer Random.Range excludes the upper bound, so an avatar is picked with
                // chance 1 / (textures.Count + 1). With 3 textures that is one gift in four on
                // average.
                if (config.dropUserIcon && UnityEngine.Random.Range(0, config.textures.Count + 1) == 0)
                {
                    if (m_spriteCache.TryGetValue(iconURL, out Sprite sp))
                    {
                        new_obj = GameObject.Instantiate(m_giftIconOrigin, position, Quaternion.identity, m_container);
                        new_obj.name = iconURL;
                        new_obj.GetComponentInChildren<SpriteRenderer>().sprite = sp;
                        // Scaling by 512 / sprite width gives every image the same world size: a
                        // 256-pixel avatar is doubled and a 1024-pixel one halved. The avatar
                        // prefab scales its first child, while the gift prefab scales itself.
                        new_obj.transform.GetChild(0).localScale *= 512f / sp.texture.width;
                    }
                }
                else
                {
                    var icon = config.GetRandomTexture();
                    if (m_spriteCache.TryGetValue(icon.guid, out Sprite sp))
                    {
                        new_obj = GameObject.Instantiate(m_giftOrigin, position, Quaternion.identity, m_container);
                        new_obj.name = icon.guid;
                        new_obj.GetComponent<SpriteRenderer>().sprite = sp;
                        new_obj.transform.localScale *= 512f / sp.texture.width;
                    }
                }

                if (new_obj != null)
                {
                    // The final scale multiplies that normalisation by the emitter's base scale
                    // and the config's giftScale, for example 2 * 0.25 * 1 = 0.5.
                    new_obj.transform.localScale *= m_emitter_config.m_gift_base_scale * config.giftScale;
                    new_obj.transform.localEulerAngles = Vector3.forward * UnityEngine.Random.Range(0, 360);
                    GiftParticle giftParticle = new_obj.GetComponent<GiftParticle>();
                    giftParticle.Init(config.giftExistTime, m_emitter_config.m_destroy_time);
                    // Each destroyed gift shortens the tracking list by one from the front.
                    giftParticle.OnObjDestroy += () =>
                    {
                        if (m_DropObjCache.Count > 0)
                        {
                            m_DropObjCache.RemoveAt(0);
                        }
                    };

                    var body = new_obj.GetComponent<Rigidbody2D>();
                    // giftSpeed is used as the gravity multiplier, and giftMass is divided by 3
                    // before it is applied.
                    body.gravityScale = config.giftSpeed;
                    body.mass = config.giftMass / 3;
                    var col = new_obj.AddComponent<CircleCollider2D>();
                    col.radius *= 0.6f;
                    // With enablePhysics off the collider is present but disabled, so gifts pass
                    // through the role and through each other.
                    col.enabled = config.enablePhysics;
                    m_DropObjCache.Add(new_obj);
                    // Past 500 tracked objects the front entry is destroyed at once instead of
                    // waiting for its timer.
                    if (m_DropObjCache.Count > MAX_DROP_OBJ_COUNT)
                    {
                        DestroyImmediate(m_DropObjCache[0]);
                    }
                }
                yield return new WaitForSeconds(1.0f / m_emitter_config.m_rate);
            }
        }

        /// <summary>
        /// Replaces the drop config that has the same id in the current live config, or appends it
        /// when none matches. Nothing changes when there is no live config or it has no gift list.
        /// </summary>
        public void ChangeGiftDropSetting(AppMain.GiftDropConfig config)
        {
            var liveGiftConfig = AppMain.LiveConfigData.data.GetCurLiveConfig();
            if (liveGiftConfig != null && liveGiftConfig.liveGiftList != null)
            {
                var giftDropConfig = liveGiftConfig.FindDropConfig(config.id);
                var idx = liveGiftConfig.dropConfigs.FindIndex(f => f.id == config.id);
                if (idx != -1)
                {
                    liveGiftConfig.dropConfigs[idx] = config;
                }
                else
                {
                    liveGiftConfig.dropConfigs.Add(config);
                }
            }
        }
    }

    /// <summary>
    /// Per-key gift counters that are dropped once 3 seconds pass without an Add to that key.
    /// </summary>
    public class GiftCache
    {
        const int c_cacheSize = 300;
        const float c_GCTimeLimit = 3f;
        Dictionary<string, GiftCacheData> m_data = new Dictionary<string, GiftCacheData>();
        /// <summary>
        /// Expired keys are purged first, so a key idle for more than 3 s restarts from batchSize
        /// instead of adding to its old remainder.
        /// </summary>
        public void Add(string key, int batchSize)
        {
            GC();
            if (m_data.ContainsKey(key))
            {
                m_data[key].count += batchSize;
                m_data[key].timeStamp = Time.time;
            }
            else
            {
                m_data.Add(key, new GiftCacheData(batchSize));
            }
        }

        /// <summary>
        /// Returns how many whole thresholds the key holds and keeps the remainder; unknown or
        /// purged keys give 0. A threshold of 0 throws DivideByZeroException.
        /// </summary>
        public int GetNum(string key, int threshould)
        {
            if (!m_data.ContainsKey(key))
            {
                return 0;
            }
            int num = m_data[key].count / threshould;
            m_data[key].count = m_data[key].count % threshould;
            return num;
        }

        /// <summary>
        /// Gathers expired keys first and removes them after the loop, because a Dictionary cannot
        /// be modified while it is being enumerated.
        /// </summary>
        private void GC()
        {
            var delList = new List<string>();
            foreach (var kp in m_data)
            {
                if (Time.time - kp.Value.timeStamp > c_GCTimeLimit)
                {
                    delList.Add(kp.Key);
                }
            }

            foreach (var del in delList)
            {
                m_data.Remove(del);
            }
        }
        /// <summary>
        /// timeStamp is set on creation and refreshed by every Add to the same key; GC measures
        /// idle time from it.
        /// </summary>
        public class GiftCacheData
        {
            public int count;
            public float timeStamp;
            public GiftCacheData(int count)
            {
                this.count = count;
                this.timeStamp = Time.time;
            }
        }
    }
}
