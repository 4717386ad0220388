using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Threading.Tasks;
using LitJson;
using UnityEngine;

namespace BI
{
    /// <summary>
    /// Hardware and OS description gathered for a log record; sizes are whole numbers in the units
    /// the collector supplies.
    /// </summary>
    public class BILogEnv
    {
        
        public string cpu_version;
        public string gpu_version;
        
        public string os;
        public string os_version;
        public string directx_version;
        
        public long memory_size;
        public long gpu_memory_size;
    }

    /// <summary>
    /// Timing figures for one log record.
    /// </summary>
    public class BILogMeasure
    {
        
        public double collect_cost;
        public double infer_cost;
    }

    /// <summary>
    /// 埋点. Each LogEvent_* builds one event from the BI data classes: a ReportEvent_Task for what the user does
    /// (USER_OPERATION / CLICK) or what runs by itself (BACKGROUND_TASK_EVENT, STAY_LENGTH_STAT_EVENT), or a
    /// ReportEvent_Show for a page or element shown; the launch, heartbeat and quit reports (ReportStat_*) come from
    /// BIManager. Every report gets the client time, BIConfig.time_zone, the common package (app and identity, the
    /// user id from Login.UserData or BIConfig.default_userId) and the next client increment id (BIData, Bi.json
    /// under the data path given to Init), and is posted to BIConfig.request_url on a pool thread as
    /// multipart/form-data with a "common" part and a "logs" part (a JSON array of reports). A failed post is logged;
    /// nothing is thrown into the callers.
    /// </summary>
    public class BILog
    {
        private static BILog instance;
        private static readonly object locker = new object();

        public static BILog Instance()
        {
            lock (locker)
            {
                if (instance == null)
                {
                    instance = new BILog();
                }
            }
            return instance;
        }

        static BILog()
        {
            // The platform is reported by name, like every other enum of the reports.
            JsonMapper.RegisterExporter<Platform>((platform, writer) => writer.Write(platform.ToString()));
        }

        private string dataPath;

        // Time of the last environment report; LogEvent_ENV_INFO_LOG arrives more often than it is reported.
        private float lastEnvLogTime = -1;

        // Face-check state from SetCheckFace, reported by the face heartbeat.
        private bool faceChecked;
        private bool faceValid;
        private float faceStateTime;
        private float faceValidDuration;

        /// <summary>
        /// Loads the increment id from dataPath/Bi.json. A report made before Init uses FilePath.DataPath.
        /// </summary>
        public void Init(string iDataPath)
        {
            lock (locker)
            {
                dataPath = iDataPath;
                BIData.Json2Instance(dataPath);
            }
        }

        #region 启动 心跳 退出 (BIManager)

        public Task LogStat_Launch()
        {
            return Send(new ReportStat_LaunchEvent()
            {
                stat_package = new StatPackage_LaunchEvent(LaunchEvent.Source.LAUNCHER, LaunchEvent.Mode.COLD)
            });
        }

        /// <summary>
        /// iSeq counts from 1; iDuration is the use time in seconds.
        /// </summary>
        public Task LogStat_HeartBeat(int iSeq, int iDuration)
        {
            return Send(new ReportStat_HeartBeatEvent()
            {
                stat_package = new StatPackage_HeartBeatEvent(BIConfig.heart_beat_frequency, iSeq, iDuration)
            });
        }

        /// <summary>
        /// times is the whole use time in seconds.
        /// </summary>
        public Task LogStat_Quit(long times)
        {
            return Send(new ReportStat_QuitEvent()
            {
                stat_package = new StatPackage_QuitEvent(times)
            });
        }

        /// <summary>
        /// 人脸检测心跳: the face state last set by SetCheckFace and how many seconds of the period the face was
        /// valid. Nothing is reported while no face check has come (face capture not running).
        /// </summary>
        public void LogStat_CheckFaceHeartBeat()
        {
            bool valid;
            float validDuration;
            lock (locker)
            {
                if (!faceChecked)
                {
                    return;
                }
                float now = Time.realtimeSinceStartup;
                if (faceValid)
                {
                    faceValidDuration += now - faceStateTime;
                }
                faceStateTime = now;
                valid = faceValid;
                validDuration = faceValidDuration;
                faceValidDuration = 0;
            }
            LogBackground("CHECK_FACE", new Dictionary<string, string>()
            {
                { "face_valid", Str(valid) },
                { "valid_duration", ((int)validDuration).ToString() },
                { "upload_frequency", BIConfig.check_face_heart_beat_frequency.ToString() },
            });
        }

        #endregion

        #region 跨进程调用 (the view's PelsaNiaHandler calls these by name)

        /// <summary>
        /// Sent by the view when the face turns valid or invalid.
        /// </summary>
        public void SetCheckFace(bool isValid)
        {
            lock (locker)
            {
                float now = Time.realtimeSinceStartup;
                if (faceChecked && faceValid)
                {
                    faceValidDuration += now - faceStateTime;
                }
                faceChecked = true;
                faceValid = isValid;
                faceStateTime = now;
            }
        }

        /// <summary>
        /// The capture and detection times of the face SDK, sent by the view every few seconds; reported with the
        /// machine's description at most once every BIConfig.check_env_heart_beat_frequency seconds.
        /// </summary>
        public void LogEvent_ENV_INFO_LOG(float collectCost, float inferCost)
        {
            lock (locker)
            {
                float now = Time.realtimeSinceStartup;
                if (lastEnvLogTime >= 0 && now - lastEnvLogTime < BIConfig.check_env_heart_beat_frequency)
                {
                    return;
                }
                lastEnvLogTime = now;
            }
            BILogEnv env = new BILogEnv()
            {
                cpu_version = SystemInfo.processorType,
                gpu_version = SystemInfo.graphicsDeviceName,
                os = Environment.OSVersion.Platform.ToString(),
                os_version = SystemInfo.operatingSystem,
                directx_version = SystemInfo.graphicsDeviceVersion,
                memory_size = SystemInfo.systemMemorySize,
                gpu_memory_size = SystemInfo.graphicsMemorySize,
            };
            BILogMeasure measure = new BILogMeasure()
            {
                collect_cost = collectCost,
                infer_cost = inferCost,
            };
            LogBackground("ENV_INFO_LOG", new Dictionary<string, string>()
            {
                { "env", JsonMapper.ToJson(env) },
                { "measure", JsonMapper.ToJson(measure) },
            });
        }

        #endregion

        #region 登录

        /// <summary>
        /// The Privenia QR login: authRefused is true when the scan's accept reply refuses, false when the exchange
        /// of the Privenia code refuses.
        /// </summary>
        public void LogEvent_Login_Failed(bool authRefused)
        {
            LogBackground("LOGIN_FAILED", new Dictionary<string, string>()
            {
                { "login_type", "Privenia" },
                { "login_mode", "qrCode" },
                { "auth_refused", Str(authRefused) },
            });
        }

        /// <summary>
        /// The FentaRo logins: by SMS code when isVerCode, else by QR code.
        /// </summary>
        public void LogEvent_Login_Failed(bool authRefused, bool isVerCode)
        {
            LogBackground("LOGIN_FAILED", new Dictionary<string, string>()
            {
                { "login_type", "Fentaro" },
                { "login_mode", isVerCode ? "verCode" : "qrCode" },
                { "auth_refused", Str(authRefused) },
            });
        }

        /// <summary>
        /// The Privenia QR login.
        /// </summary>
        public void LogEvent_Login_Success(Login.User user)
        {
            LogEvent_Login_Success(user, false);
        }

        public void LogEvent_Login_Success(Login.User user, bool isVerCode)
        {
            LogBackground("LOGIN_SUCCESS", new Dictionary<string, string>()
            {
                { "login_type", user?.loginType ?? "" },
                { "login_mode", isVerCode ? "verCode" : "qrCode" },
            });
        }

        #endregion

        #region 直播

        /// <summary>
        /// product names the live app (FENTARO_LIVE_MATE, FENRELIN_LIVE_MATE).
        /// </summary>
        public void LogEvent_StartLive(string product, string liveId)
        {
            LogBackground("START_LIVE", new Dictionary<string, string>()
            {
                { "live_product", product },
                { "live_id", liveId },
            });
        }

        /// <summary>
        /// duration is the live's length in milliseconds.
        /// </summary>
        public void LogEvent_EndLive(string product, string liveId, long duration)
        {
            LogTask(TaskEvent.Type.STAY_LENGTH_STAT_EVENT, TaskEvent.OperationType.UNKNOWN_OPERATION, "END_LIVE",
                new Dictionary<string, string>()
                {
                    { "live_product", product },
                    { "live_id", liveId },
                    { "duration", duration.ToString() },
                });
        }

        #endregion

        #region 多人房间

        public void LogEvent_Show_OPEN_ROOM_BUTTON(bool enable, bool isCreate)
        {
            LogShow(ShowEvent.Type.ELEMENT, "OPEN_ROOM_BUTTON", new Dictionary<string, string>()
            {
                { "enable", Str(enable) },
                { "room_type", RoomType(isCreate) },
            });
        }

        public void LogEvent_OPEN_ROOM_BUTTON(bool enable, bool isCreate)
        {
            LogClick("OPEN_ROOM_BUTTON", new Dictionary<string, string>()
            {
                { "enable", Str(enable) },
                { "room_type", RoomType(isCreate) },
            });
        }

        /// <summary>
        /// The create or join dialog shown.
        /// </summary>
        public void LogEvent_Show_ROOM_POP_BUTTON(bool isCreate)
        {
            LogShow(ShowEvent.Type.ELEMENT, "ROOM_POP_BUTTON", new Dictionary<string, string>()
            {
                { "room_type", RoomType(isCreate) },
            });
        }

        /// <summary>
        /// The dialog's confirm (isConfirm) or cancel button, and whether the room was then created or joined.
        /// </summary>
        public void LogEvent_ROOM_POP_BUTTON(bool isCreate, bool isConfirm, bool isSuccess)
        {
            LogClick("ROOM_POP_BUTTON", new Dictionary<string, string>()
            {
                { "room_type", RoomType(isCreate) },
                { "button", isConfirm ? "confirm" : "cancel" },
                { "is_success", Str(isSuccess) },
            });
        }

        public void LogEvent_SAME_CLARITY_LEVEL(string clarity)
        {
            LogClick("SAME_CLARITY_LEVEL", new Dictionary<string, string>()
            {
                { "clarity_level", clarity },
            });
        }

        #endregion

        #region 礼物

        public void LogEvent_GIFT_DROP_SWITCH(bool isOn)
        {
            LogClick("GIFT_DROP_SWITCH", new Dictionary<string, string>()
            {
                { "switch_on", Str(isOn) },
            });
        }

        public void LogEvent_GIFT_PHYSIC_SWITCH(bool isOn)
        {
            LogClick("GIFT_PHYSIC_SWITCH", new Dictionary<string, string>()
            {
                { "switch_on", Str(isOn) },
            });
        }

        public void LogEvent_GIFT_PREVIEW_BUTTON()
        {
            LogClick("GIFT_PREVIEW_BUTTON", new Dictionary<string, string>());
        }

        /// <summary>
        /// A gift the live client reported; giftItem, the gift's entry in the gift list, is null when the list lacks it.
        /// </summary>
        public void LogEvent_REF_SEND_GIFT(Gift.MessageSendGiftInfo giftInfo, Gift.MessageGiftItem giftItem, bool dropEnable, bool enablePhysics)
        {
            LogBackground("REF_SEND_GIFT", new Dictionary<string, string>()
            {
                { "gift_id", giftInfo.data.giftId.ToString() },
                { "gift_name", giftItem == null ? "" : giftItem.giftName },
                { "gift_price", giftItem == null ? "" : giftItem.giftPrice.ToString() },
                { "batch_size", giftInfo.data.batchSize.ToString() },
                { "drop_enable", Str(dropEnable) },
                { "physics_enable", Str(enablePhysics) },
            });
        }

        #endregion

        #region 角色 素材

        public void LogEvent_CLICK_DOWNLOAD_BUTTON(string roleName, string roleType)
        {
            LogClick("CLICK_DOWNLOAD_BUTTON", new Dictionary<string, string>()
            {
                { "role_name", roleName },
                { "role_type", roleType },
            });
        }

        public void LogEvent_CLICK_SIMU_DELETE()
        {
            LogClick("CLICK_SIMU_DELETE", new Dictionary<string, string>());
        }

        /// <summary>
        /// operation is the list action (命名, 详情, 选中); the last two values are passed on as the role list gives
        /// them.
        /// </summary>
        public void LogEvent_ROLE_LIST_MANAGE(string operation, string roleIndex, string roleName, string roleType,
            string roleStatus, string listTab)
        {
            LogClick("ROLE_LIST_MANAGE", new Dictionary<string, string>()
            {
                { "operation", operation },
                { "role_index", roleIndex },
                { "role_name", roleName },
                { "role_type", roleType },
                { "role_status", roleStatus },
                { "list_tab", listTab },
            });
        }

        public void LogEvent_ROLE_UPLOAD(string errorMsg, string roleType, string errorCode, bool isSuccess)
        {
            LogBackground("ROLE_UPLOAD", new Dictionary<string, string>()
            {
                { "error_msg", errorMsg },
                { "role_type", roleType },
                { "error_code", errorCode },
                { "is_success", Str(isSuccess) },
            });
        }

        /// <summary>
        /// The talking-head libraries' download finished.
        /// </summary>
        public void LogEvent_LP_DOWNLOAD_MATERIAL_BUTTON(string errorMsg, bool isSuccess)
        {
            LogBackground("LP_DOWNLOAD_MATERIAL_BUTTON", new Dictionary<string, string>()
            {
                { "error_msg", errorMsg },
                { "is_success", Str(isSuccess) },
            });
        }

        /// <summary>
        /// One generated talking-head role of a request (sessionId), at slot index.
        /// </summary>
        public void LogEvent_LP_GENERATE_MATERIAL(string sessionId, string errorMsg, string index, string materialId,
            string materialName, bool isSuccess)
        {
            LogBackground("LP_GENERATE_MATERIAL", new Dictionary<string, string>()
            {
                { "session_id", sessionId },
                { "error_msg", errorMsg },
                { "index", index },
                { "material_id", materialId },
                { "material_name", materialName },
                { "is_success", Str(isSuccess) },
            });
        }

        #endregion

        #region 界面

        /// <summary>
        /// seconds from the loading scene's start until the upload failed.
        /// </summary>
        public void LogEvent_LAUNCH_DURATION(float seconds)
        {
            LogBackground("LAUNCH_DURATION", new Dictionary<string, string>()
            {
                { "duration", seconds.ToString(CultureInfo.InvariantCulture) },
            });
        }

        /// <summary>
        /// firstPage is the top page, secondPage the tab chosen in it.
        /// </summary>
        public void LogEvent_APP_SECONDARY_PAGE_SHOW(int firstPage, int secondPage)
        {
            LogShow(ShowEvent.Type.PAGE_CUSTOM, "APP_SECONDARY_PAGE_SHOW", new Dictionary<string, string>()
            {
                { "first_page", firstPage.ToString() },
                { "second_page", secondPage.ToString() },
            });
        }

        public void LogEvent_SHOW_SCENE_UPLOAD_BUTTON()
        {
            LogShow(ShowEvent.Type.ELEMENT, "SHOW_SCENE_UPLOAD_BUTTON", new Dictionary<string, string>());
        }

        /// <summary>
        /// tipsIndex counts the camera tips from 1.
        /// </summary>
        public void LogEvent_FACE_DETECTION_TOAST(int tipsIndex)
        {
            LogShow(ShowEvent.Type.ELEMENT, "FACE_DETECTION_TOAST", new Dictionary<string, string>()
            {
                { "toast_index", tipsIndex.ToString() },
            });
        }

        public void LogEvent_ANNOUNCEMENT_ENTRANCE()
        {
            LogClick("ANNOUNCEMENT_ENTRANCE", new Dictionary<string, string>());
        }

        public void LogEvent_ANNOUNCEMENT_POP()
        {
            LogShow(ShowEvent.Type.PAGE_AUTO, "ANNOUNCEMENT_POP", new Dictionary<string, string>());
        }

        public void LogEvent_NEW_GUIDE_FLOAT_LAYER()
        {
            LogShow(ShowEvent.Type.PAGE_AUTO, "NEW_GUIDE_FLOAT_LAYER", new Dictionary<string, string>());
        }

        public void LogEvent_NEW_GUIDE_NEXT_STEP()
        {
            LogClick("NEW_GUIDE_NEXT_STEP", new Dictionary<string, string>());
        }

        #endregion

        #region 卸载

        public void LogEvent_UNINSTALL_WINDOW()
        {
            LogShow(ShowEvent.Type.PAGE_AUTO, "UNINSTALL_WINDOW", new Dictionary<string, string>());
        }

        /// <summary>
        /// reasons is a JSON array of the checked reasons' labels; the two texts are the free-text fields.
        /// </summary>
        public void LogEvent_Uninstall(string reasons, string otherReason, string otherToolReason)
        {
            LogClick("UNINSTALL", new Dictionary<string, string>()
            {
                { "reasons", reasons },
                { "other_reason", otherReason },
                { "other_tool", otherToolReason },
            });
        }

        #endregion

        #region 上报

        private static string Str(bool value)
        {
            return value ? "true" : "false";
        }

        private static string RoomType(bool isCreate)
        {
            return isCreate ? "create" : "join";
        }

        private void LogClick(string action, Dictionary<string, string> events)
        {
            LogTask(TaskEvent.Type.USER_OPERATION, TaskEvent.OperationType.CLICK, action, events);
        }

        private void LogBackground(string action, Dictionary<string, string> events)
        {
            LogTask(TaskEvent.Type.BACKGROUND_TASK_EVENT, TaskEvent.OperationType.UNKNOWN_OPERATION, action, events);
        }

        private void LogTask(TaskEvent.Type type, TaskEvent.OperationType operation, string action,
            Dictionary<string, string> events)
        {
            Send(new ReportEvent_Task()
            {
                event_id = Guid.NewGuid().ToString("N"),
                event_package = new EventPackage_Task(type, operation, action, events)
            });
        }

        private void LogShow(ShowEvent.Type type, string action, Dictionary<string, string> events)
        {
            Send(new ReportEvent_Show()
            {
                event_id = Guid.NewGuid().ToString("N"),
                event_package = new EventPackage_Show(type, action, events)
            });
        }

        private static string UserId()
        {
            string userId = Login.UserData.CurUserID();
            return string.IsNullOrEmpty(userId) ? BIConfig.default_userId : userId;
        }

        private static CommonPackage NewCommonPackage()
        {
            return new CommonPackage()
            {
                app_package = new AppPackage()
                {
                    platform = BIConfig.app_platform,
                    language = BIConfig.app_language,
                    channel = BIConfig.app_channel,
                    version_name = Application.version,
                    version_code = BIConfig.app_version_code,
                    package_name = Application.productName,
                    product_name = BIConfig.app_product_name,
                },
                identity_package = new IdentityPackage()
                {
                    device_id = SystemInfo.deviceUniqueIdentifier,
                    user_id = UserId(),
                },
            };
        }

        /// <summary>
        /// Stamps the report (time, time zone, common package, increment id) here on the caller's thread and posts
        /// it on a pool thread; the task ends when the post has been answered or has failed.
        /// </summary>
        private Task Send(ReportEventBase report)
        {
            string common;
            string logs;
            try
            {
                lock (locker)
                {
                    if (dataPath == null)
                    {
                        Init(FilePath.DataPath);
                    }
                    report.client_timestamp = HttpHelper.CalTimestamp();
                    report.time_zone = BIConfig.time_zone;
                    report.common_package = NewCommonPackage();
                    report.client_increment_id = BIData.data.biClientIncreaseId;
                    BIData.AutoIncrease(dataPath);
                }
                common = JsonMapper.ToJson(report.common_package);
                // ElementPackage cannot name its field "params"; the serialized key is renamed here.
                logs = ("[" + JsonMapper.ToJson(report) + "]").Replace(
                    "\"" + BIConfig.replace_old_value + "\"", "\"" + BIConfig.replace_new_value + "\"");
            }
            catch (Exception e)
            {
                Debug.LogError("BI: " + e);
                return Task.FromResult(false);
            }
            return Task.Run(() => Post(common, logs));
        }

        private static void AppendPart(StringBuilder body, string boundary, string name, string json)
        {
            body.Append("--").Append(boundary).Append("\r\n");
            body.Append(BIConfig.request_content_disposition).Append(name).Append("\r\n\r\n");
            body.Append(json).Append("\r\n");
        }

        private static void Post(string common, string logs)
        {
            try
            {
                // request_pre_contentType ends with the boundary's leading dashes.
                string boundary = BIConfig.request_pre_boundary + Guid.NewGuid().ToString("N").Substring(0, 16);
                StringBuilder body = new StringBuilder();
                AppendPart(body, boundary, BIConfig.common_json_name, common);
                AppendPart(body, boundary, BIConfig.logs_json_name, logs);
                body.Append("--").Append(boundary).Append("--\r\n");
                string answer = HttpHelper.PostMultipart(BIConfig.request_url, BIConfig.request_method,
                    BIConfig.request_pre_contentType + boundary.TrimStart('-'), BIConfig.request_referer, Encoding.UTF8.GetBytes(body.ToString()));
                JsonData result = JsonMapper.ToObject(answer);
                if (!result.ContainsKey("result") || result["result"].ToString() != "1")
                {
                    Debug.LogError("BI: the log collector refused the report: " + answer);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("BI: report not sent: " + e.Message);
            }
        }

        #endregion
    }
}
