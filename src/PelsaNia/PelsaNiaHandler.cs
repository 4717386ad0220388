/*
 * Runs a face, body and hand capture pipeline inside a Unity MonoBehaviour. Init loads the
 * PelsaNia SDK models, picks a camera, applies quality and capture settings and starts lip sync.
 * Update does nothing until Inited has been set true from outside. Each frame, Process_Main pulls
 * the newest face, body and hand data from the SDK and keeps the previous frame as the "last" set,
 * then sends the face expression array through lip sync, blink and eye shaping, mouth shaping,
 * avatar adjustment, simulation capture, fading and extended-data steps in a fixed order.
 * Others_Main then forwards the camera image to MemoryMapper and reports face and body flags
 * through CdMsg.ProcessSender only when they change, and DriveDataSyncCloud receives the finished
 * current data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mocap4Face;
using UI;
using UnityEngine;
using Color = UnityEngine.Color;
using Object = UnityEngine.Object;
using Quaternion = UnityEngine.Quaternion;
using Vector3 = UnityEngine.Vector3;

namespace PelsaNia
{
    public class PelsaNiaHandler : MonoBehaviour
    {
        /// <summary>
        /// Holds a capture time and a detect time; GetEnvLog reads fields with the same two names
        /// from the SDK's CurPerformanceInfo.
        /// </summary>
        public struct PerformanceInfo
        {
            public float captureTime;
            public float detectTime;
        }


        static PelsaNiaHandler s_instance;

        /// <summary>
        /// Caches the first PelsaNiaHandler found in the scene. FindObjectOfType is only repeated
        /// while none exists.
        /// </summary>
        public static PelsaNiaHandler GetInstance()
        {
            // Unity's overloaded == makes a destroyed handler compare equal to null, so a
            // destroyed cached instance triggers a fresh scene search.
            if (s_instance == null)
            {
                s_instance = FindObjectOfType<PelsaNiaHandler>();
            }
            return s_instance;
        }
        public KsExtendData CurExtendData { get { return m_extend_data; } }
        /// <summary>
        /// Process_ExtendData updates this object every frame; its miscs and extend_exps arrays are
        /// replaced on each update, while yuanyin_exps keeps the same array.
        /// </summary>
        KsExtendData m_extend_data = new KsExtendData();

        PelsaNia m_sdk = new PelsaNia();
        public PelsaNia SDK { get { return m_sdk; } }
        /// <summary>
        /// Update skips all processing while this is false; Init does not set it, so a caller sets
        /// Inited after Init.
        /// </summary>
        bool m_inited = false;
        public bool Inited { get { return m_inited; } set { m_inited = value; } }

        string m_work_dir;
        string m_model_dir;

        /// <summary>
        /// True only when body tracking was requested, the net type is 0 or 1, and the install
        /// check passes.
        /// </summary>
        bool m_use_body;
        public bool UseBody { get { return m_use_body; } }
        int m_net_type;

        /// <summary>
        /// Lookup tables indexed by settings: AAIndex picks the anti-aliasing sample count,
        /// FPSIndex the target frame rate, and CaptureFrequency the value passed to StartCapture or
        /// SetCaptureTimeSeg. Each index must be 0 to 2; for example FPSIndex 1 gives 30.
        /// </summary>
        int[] AA_VALUES = new int[] { 0, 2, 8 };
        int[] FPS_VALUSE = new int[] { 60, 30, 20 };
        float[] CAMERA_SEG = new float[] { 0.09f, 0.06f, 0.02f };

        /// <summary>
        /// Written every frame through the out argument in CheckBodyFace.
        /// </summary>
        public bool HasFace = false;
        /// <summary>
        /// Invoked at the end of every initialized Update with the current face, body, left hand
        /// and right hand, after all processing steps.
        /// </summary>
        public UnityEngine.Events.UnityAction<KsFaceInfo, KsBodyInfo, KsHandInfo, KsHandInfo> DriveDataSyncCloud;

        public void SetBodyDetect(bool detect_body)
        {
            // Before Init the flag is only stored; Init_LoadModel later sets m_use_body again from
            // the body-driver setting, the net type and the install state.
            if (!m_inited)
            {
                Log("[SetBodyDetect] not inited yet.");
                m_use_body = detect_body;
                return;
            }
            Log("[SetBodyDetect] begin");
            m_use_body = detect_body;
            bool isDone = AppManager.MocapInstallManager.CheckInstallState();
            Log("[SetBodyDetect] isDone = " + isDone + " before body = " + m_use_body);
            // The request survives only if installation is complete: a request of true with isDone
            // false yields false.
            m_use_body = m_use_body && isDone;
            int net = YcnnTool.GetYCNNNetType();
            // Only net types 0 and 1 may run body and hand detection; any other net type passes
            // false to the SDK.
            if (net == 0 || net == 1)
            {
                Debug.Log(string.Format("[SetBodyDetect] m_use_body = {0}, net = {1}", m_use_body, net));
                m_sdk.SetBodyHand(m_use_body, net);
            }
            else
            {
                Debug.Log(string.Format("[SetBodyDetect] m_use_body = {0}, net = {1}", false, 1));
                m_sdk.SetBodyHand(false, net);
            }
            Log("[SetBodyDetect] end");
        }

        private void Awake()
        {
            // Calls GetEnvLog by name after 10 seconds and then every 10 seconds, whether or not
            // Inited is set; the string must match the method name.
            InvokeRepeating("GetEnvLog", 10f, 10f);
        }

        void Update()
        {
            // Process_Main builds this frame's data before Others_Main reports flags from it, and
            // the callback then receives the final values.
            if (m_inited)
            {
                Process_Main();
                Others_Main();
                DriveDataSyncCloud?.Invoke(CurFace, CurBody, CurLeftHand, CurRightHand);
            }
        }

        private void OnDestroy()
        {
            // Releases the SDK when the component is destroyed.
            m_sdk.Close();
        }

        static void PrintGPUName()
        {
            string gpu = UnityEngine.SystemInfo.graphicsDeviceName ?? "";
            Log("PrintGPUName: " + gpu);
        }
        static void Log(string message)
        {
            UnityEngine.Debug.Log("[PelsaNiaHandler]" + message);
        }
        private void Init_LoadModel()
        {
            m_work_dir = FilePath.YkitWorkDir;
            m_model_dir = FilePath.AssetsPath + "model/";
            m_net_type = YcnnTool.GetYCNNNetType();
            m_use_body = false;
            // Body tracking starts false and is read from settings only for net types 0 and 1, the
            // same rule SetBodyDetect applies.
            if (m_net_type == 0 || m_net_type == 1)
            {
                m_use_body = AppMain.SettingData.IsCheckBodyDriver;
            }
            Log(string.Format("[Init_LoadModel] sdk set work dir: {0}", m_work_dir));
            // The SDK work directory is set only when the split configuration flag is on.
            if (Config.GlobalOtherConfig.IsSplit)
            {
                m_sdk.SetWorkDir(m_work_dir);
            }
            bool isDone = AppManager.MocapInstallManager.CheckInstallState();
            Log("[Init_LoadModel] isDone = " + isDone + " before body = " + m_use_body);
            m_use_body = m_use_body && isDone;
            Log(string.Format("[Init_LoadModel] sdk init begin: body = {0}, net = {1}", m_use_body, m_net_type));
            // The model load comes first in Init, ahead of the camera queries and capture start.
            m_sdk.Init(m_model_dir, m_use_body, m_net_type);
            Log(string.Format("[Init_LoadModel] sdk init end: body = {0}, net = {1}", m_use_body, m_net_type));
        }
        private List<string> m_camera_names;
        private void Init_GetCameraNames()
        {
            m_camera_names = m_sdk.GetCameraNames();
            Log("[Init_GetCameraNames] get camera count = " + m_camera_names.Count);
            if (m_camera_names.Count > 0)
            {
                // A saved index outside the camera list, such as 3 with two cameras, is reset to 0
                // and written back to the settings before it is applied.
                if (AppMain.SettingData.CameraIndex < 0 || AppMain.SettingData.CameraIndex >= m_camera_names.Count)
                {
                    AppMain.SettingData.CameraIndex = 0;
                }
                m_sdk.SetCameraIndex(AppMain.SettingData.CameraIndex);
                Log("[Init_GetCameraNames] set camera index = " + AppMain.SettingData.CameraIndex);
            }
            else
            {
                Log("[Init_GetCameraNames] no camera found");
            }
        }

        private void Init_Setting()
        {
            // Setting indices outside 0 to 2 throw IndexOutOfRangeException here; CaptureFrequency
            // 2 starts capture with 0.02f.
            UnityEngine.QualitySettings.antiAliasing = AA_VALUES[AppMain.SettingData.AAIndex];
            UnityEngine.Application.targetFrameRate = FPS_VALUSE[AppMain.SettingData.FPSIndex];
            m_sdk.StartCapture(CAMERA_SEG[AppMain.SettingData.CaptureFrequency]);
            // Eye settings go through the public setters, which also log them.
            SetDoubleEye(AppMain.SettingData.DoubleEyle);
            SetUseCrop(AppMain.SettingData.CropEnable);
        }
        private void Init_Lipsync()
        {
            // Lip sync setup runs only when the LipSync function is enabled for the logged-in user
            // id; the same check gates Process_LipsyncProcess every frame.
            if (Config.GlobalConfigData.UserFunEnabled(Config.FuncId.LipSync, Login.UserData.Data.user.id))
            {
                // The buffer size is reset first, before m_FastApi_DSPBufferSize is read further
                // down.
                LipSync.LipSyncHandler.GetInstance().ResetDspBufferSize();

                string asr_model_path = FilePath.AssetsPath + "model/audio_library/";
                LipSync.AudioLibInterface.GetInstance().DenoiseInit(asr_model_path);
                LipSync.AudioLibInterface.GetInstance().AsrbnInit(asr_model_path);

                string fastApiDir = FilePath.AssetsPath + "model/";
                LipSync.FastApiInterface fastApi = LipSync.FastApiInterface.GetInstance();
                fastApi.Init(fastApiDir);
                fastApi.SetParam();
                fastApi.SetLerp();
                int buffer_size = LipSync.LipSyncHandler.GetInstance().m_FastApi_DSPBufferSize;
                // Maps the DSP buffer size to a push length: 320 selects dataLen_512, and 640 or
                // any other size selects dataLen_1024.
                if (buffer_size == 320)
                    fastApi.SetPushDataLen(LipSync.LipSyncHandler.DataLen.dataLen_512);
                else if (buffer_size == 640)
                    fastApi.SetPushDataLen(LipSync.LipSyncHandler.DataLen.dataLen_1024);
                else
                    fastApi.SetPushDataLen(LipSync.LipSyncHandler.DataLen.dataLen_1024);
            }
        }
        public void Init()
        {
            // Steps run in this order: models load before the camera queries, the camera index is
            // set before StartCapture in Init_Setting, and GetCameraData runs last because it
            // reads the m_camera_names filled by Init_GetCameraNames.
            PrintGPUName();
            Init_LoadModel();
            Init_GetCameraNames();
            Init_Setting();
            Init_Lipsync();

            GetCameraData();
        }

        private void Others_Main()
        {
            SendCameraData();
            CheckBodyFace();
            CheckFaceValid();
        }

        /// <summary>
        /// Reused across frames so that the image buffer is allocated only once.
        /// </summary>
        FaceImage m_tmp_img;
        void SendCameraData()
        {
            KsCameraImg img = m_sdk.GetCameraImage();
            // A zero data pointer means no frame is available, and nothing is written.
            if (img.data != IntPtr.Zero)
            {
                m_tmp_img.width = img.width;
                m_tmp_img.height = img.height;
                if (m_tmp_img.bytes == null)
                {
                    // Fixed capacity of 320*240*3 = 230400 bytes; a frame whose length exceeds it
                    // is skipped, not resized.
                    m_tmp_img.bytes = new byte[320 * 240 * 3];
                }
                if (img.length <= m_tmp_img.bytes.Length)
                {
                    System.Runtime.InteropServices.Marshal.Copy(img.data, m_tmp_img.bytes, 0, img.length);
                    MemoryMapper.Write(m_tmp_img);
                }
            }
        }
        public void GetCameraData()
        {
            // Sends nothing when no camera was found or Init has not run. Names are joined with
            // the separator "$/$,$_", so splitting on that same string recovers them.
            if (m_camera_names != null && m_camera_names.Count > 0)
            {
                CdMsg.ProcessSender.Instance.DoProcessCall(new CdMsg.FunCall
                {
                    Namespace = "",
                    className = "CameraHelper",
                    MethodName = "SetCamNames",
                    parameters = new CdMsg.FunParam[] {
                        new CdMsg.FunParam{ StringValue = string.Join("$/$,$_", m_camera_names) }
                    }
                });
            }
        }
        public void SetCamera(int index)
        {
            Log("SetCamera:" + index);
            m_sdk.SetCameraIndex(index);
        }
        public void SetCaptureFrequency(int value)
        {
            // value must be 0 to 2; for example 1 sets 0.06f.
            Log("SetCaptureFrequency:" + CAMERA_SEG[value]);
            m_sdk.SetCaptureTimeSeg(CAMERA_SEG[value]);
        }
        /// <summary>
        /// Replays a capture file (the SDK's recorded source) in place of the camera until StopMcnData.
        /// </summary>
        public void PlayMcnData(string path)
        {
            Log("PlayMcnData:" + path);
            m_sdk.SetVideoPath(path);
        }
        public void StopMcnData()
        {
            Log("StopMcnData");
            m_sdk.SetVideoPath("");
        }
        /// <summary>
        /// The three checker classes share one pattern: send on the first call, then only when the
        /// bool flips, so a steady state makes no calls. Each sends the bool as its ToString text,
        /// "True" or "False".
        /// </summary>
        class FaceChecker
        {
            bool m_first_send = true;
            bool m_last_face_full;
            public void CheckFaceFull(bool face_full)
            {
                if (m_first_send || face_full != m_last_face_full)
                {
                    m_first_send = false;
                    m_last_face_full = face_full;
                    CdMsg.ProcessSender.Instance.DoProcessCall(new CdMsg.FunCall
                    {
                        Namespace = "",
                        className = "CameraHelper",
                        MethodName = "SetFaceFullMessage",
                        parameters = new CdMsg.FunParam[] {
                            new CdMsg.FunParam{ BoolValue=m_last_face_full.ToString() }
                        }
                    });
                }
            }
        }
        /// <summary>
        /// Same change-only sending, here for body validity routed to AppMain.SetBodyFullMessage.
        /// </summary>
        class BodyChecker
        {
            bool m_first_send = true;
            bool m_last_body_full;
            public void CheckBodyFull(bool body_full)
            {
                if (m_first_send || body_full != m_last_body_full)
                {
                    m_first_send = false;
                    m_last_body_full = body_full;
                    CdMsg.ProcessSender.Instance.DoProcessCall(new CdMsg.FunCall
                    {
                        Namespace = "AppMain",
                        className = "AppMain",
                        MethodName = "SetBodyFullMessage",
                        parameters = new CdMsg.FunParam[] {
                            new CdMsg.FunParam{ BoolValue=m_last_body_full.ToString() }
                        }
                    });
                }
            }
        }
        /// <summary>
        /// Same change-only sending, here for face validity routed to BILog.SetCheckFace.
        /// </summary>
        class FaceValidChecker
        {
            bool m_first_send = true;
            bool m_last_face_valid;
            public void SetCheckFaceValid(bool face_valid)
            {
                if (m_first_send || face_valid != m_last_face_valid)
                {
                    m_first_send = false;
                    m_last_face_valid = face_valid;
                    CdMsg.ProcessSender.Instance.DoProcessCall(new CdMsg.FunCall
                    {
                        Namespace = "BI",
                        className = "BILog",
                        MethodName = "SetCheckFace",
                        parameters = new CdMsg.FunParam[] {
                            new CdMsg.FunParam{ BoolValue=m_last_face_valid.ToString() }
                        }
                    });
                }
            }
        }
        FaceChecker m_face_checker = new FaceChecker();
        BodyChecker m_body_checker = new BodyChecker();
        FaceValidChecker m_face_valid_checker = new FaceValidChecker();
        private void CheckBodyFace()
        {
            // CheckFaceFull returns the full-face flag and also writes HasFace through its out
            // parameter.
            m_face_checker.CheckFaceFull(m_cur_face.CheckFaceFull(out HasFace));
            m_body_checker.CheckBodyFull(m_cur_body.valid);
        }
        private void CheckFaceValid()
        {
            m_face_valid_checker.SetCheckFaceValid(m_cur_face.IsValid());
        }

        public void GetEnvLog()
        {
           // Sends the SDK's capture and detect times as strings; it runs from InvokeRepeating,
           // even before Inited is set.
           CdMsg.ProcessSender.Instance.DoProcessCall(new CdMsg.FunCall
           {
               Namespace = "BI",
               className = "BILog",
               MethodName = "LogEvent_ENV_INFO_LOG",
               parameters = new CdMsg.FunParam[] {
                            new CdMsg.FunParam{ FloatValue = this.m_sdk.CurPerformanceInfo.captureTime.ToString() },
                            new CdMsg.FunParam{ FloatValue = this.m_sdk.CurPerformanceInfo.detectTime.ToString() }
               }
           });
        }

        AvatarAdjuster m_adjuster = new AvatarAdjuster();
        /// <summary>
        /// Passes the flag to AvatarAdjuster.EnableAdjust. Process_Adjust feeds the adjuster the
        /// current face every frame, and the bias properties below read its values.
        /// </summary>
        public void SetRotDelta(bool setOrReset)
        {
            m_adjuster.EnableAdjust(setOrReset);
        }

        /// <summary>
        /// Last* hold the previous frame's data and Cur* hold this frame's; both are null until the
        /// first Process_FecthData.
        /// </summary>
        public KsFaceInfo LastFace { get { return m_last_face; } }
        public KsBodyInfo LastBody { get { return m_last_body; } }
        public KsHandInfo LastLeftHand { get { return m_last_left_hand; } }
        public KsHandInfo LastRightHand { get { return m_last_right_hand; } }
        public KsFaceInfo CurFace { get { return m_cur_face; } }
        public KsBodyInfo CurBody { get { return m_cur_body; } }
        public KsHandInfo CurLeftHand { get { return m_cur_left_hand; } }
        public KsHandInfo CurRightHand { get { return m_cur_right_hand; } }

        public bool Eye_EyeSync { get { return m_eye_sync; } }
        public bool Eye_UseCorp { get { return m_use_crop; } }
        public bool Eye_AutoWink { get { return m_auto_wink; } }
        public bool Noface_AutoWink { get { return m_noface_wink; } }
        public float Eye_EyeWink { get { return m_eye_wink; } }
        public float Eye_EyeScale { get { return m_eye_scale; } }
        public bool Simulation_Capture { get { return m_simulation_capture; } }

        public float Eyebrow_Form_Bias_Left { get { return m_adjuster.Eyebrow_Form_Bias_Left; } }
        public float Eyebrow_Form_Bias_Right { get { return m_adjuster.Eyebrow_Form_Bias_Right; } }
        public float Mouth_Form_Bias { get { return m_adjuster.Mouth_Form_Bias; } }
        public float Mouth_Y_Bias { get { return m_adjuster.Mouth_Y_Bias; } }
        public float Mouth_Pucker_Bias { get { return m_adjuster.Mouth_Pucker_Bias; } }

        /// <summary>
        /// Starts at 1 and is updated by reference in LipSyncHandler.OverrideExpression; it scales
        /// the FastApi expressions and the vowel outputs in KsExtendData.
        /// </summary>
        float m_volume_too_small_scale = 1.0f;
        bool m_eye_sync = true;
        /// <summary>
        /// When false, ProcessModifyEye zeroes all eight eye-look expressions.
        /// </summary>
        bool m_use_crop = true;
        bool m_auto_wink = false;
        bool m_noface_wink = false;

        public void SetDoubleEye(bool value)
        {
            m_eye_sync = value;
            Log("双眼同步:" + value);
        }
        public void SetUseCrop(bool value)
        {
            m_use_crop = value;
            Log("眼珠可转:" + value);
        }
        IEnumerator m_coroutine_wink;
        public void SetAutoWink(bool value, float rate, float wink_speed)
        {
            m_auto_wink = value;
            // A coroutine starts only when none is running, so rate and wink_speed take effect
            // only if this call starts it. Turning the switch off stops the coroutine only when
            // the no-face check is not also asking for blinks.
            if (value && m_coroutine_wink == null)
            {
                m_coroutine_wink = GetAutoWindValue(rate, wink_speed);
                StartCoroutine(m_coroutine_wink);
            }
            else if (!value && !m_noface_wink && m_coroutine_wink != null)
            {
                StopCoroutine(m_coroutine_wink);
                m_coroutine_wink = null;
            }
            Log("自动眨眼:" + value);
        }
        /// <summary>
        /// Each cycle waits rate seconds, then raises m_eye_wink from 0 to 1 and lowers it back,
        /// one step per frame. wink_count comes from the frame time before the wait: with
        /// wink_speed 0.175 and a 60 fps deltaTime of about 0.0167, wink_count is 10, so the rise
        /// takes 11 frames in steps of 0.1. The loop ends by itself once both switches are false,
        /// but it checks them only between cycles.
        /// </summary>
        private IEnumerator GetAutoWindValue(float rate, float wink_speed)
        {
            while (m_auto_wink || m_noface_wink)
            {
                int wink_count = (int)(wink_speed / Time.deltaTime);
                int count = 0;
                yield return new WaitForSeconds(rate);
                while (count <= wink_count)
                {
                    m_eye_wink = count++ / (float)wink_count;
                    yield return null;
                }
                while (count >= 0)
                {
                    m_eye_wink = count-- / (float)wink_count;
                    yield return null;
                }
            }
        }
        float m_eye_wink = 0;
        /// <summary>
        /// The running blink coroutine overwrites this every frame, and ProcessModifyEye applies
        /// m_eye_wink only while auto or no-face blinking is on.
        /// </summary>
        public void SetEyeWink(float value)
        {
            m_eye_wink = value;
            Log("自动眨眼数值:" + value);
        }
        /// <summary>
        /// Sets the lower bound of the blink remap in ProcessModifyEye to m_eye_scale * 0.5; the
        /// default 0.33 gives 0.165.
        /// </summary>
        float m_eye_scale = 0.33f;
        public void SetEyeLevel(float value)
        {
            m_eye_scale = value;
            Log("眼睛灵敏度:" + value);
        }
        bool m_simulation_capture = true;
        public void SetSimulationCapture(bool value)
        {
            m_simulation_capture = value;
            Log("模拟捕捉:" + value);
        }
        bool m_drive_exp = true;
        bool m_drive_body = true;
        public bool DriveAll { get { return m_drive_exp && m_drive_body; } }
        public bool DriveExp { get { return m_drive_exp; } }
        public bool DriveBody { get { return m_drive_body; } }
        public void SetAllDrive(bool value)
        {
            m_drive_body = value;
            m_drive_exp = value;
            // Zeroing both the current and last arrays holds the face at all zeros, because
            // Process_Main copies last into current while expression driving is off.
            if (!value)
            {
                for (int i = 0; i < m_cur_face.expressions.Length; i++) m_cur_face.expressions[i] = 0;
                for (int i = 0; i < m_last_face.expressions.Length; i++) m_last_face.expressions[i] = 0;
            }
            Log("SetAllDrive:" + value);
        }
        public void SetExpDrive(bool value)
        {
            m_drive_exp = value;
            Log("SetExpDrive:" + value);
        }
        public void SetBodyDrive(bool value)
        {
            m_drive_body = value;
            Log("SetBodyDrive:" + value);
        }


        void Process_Main()
        {
            Process_FecthData();
            Process_LipsyncProcess();
            // Snapshot of the expressions after lip sync but before eye and mouth shaping; the
            // vowel matching in KsExtendData reads this copy.
            for (int i = 0; i < (int)VCFExpressionIndex.ARKit_EXPRESSION_COUNT; i++)
            {
                m_cur_face.expressions_origin[i] = m_cur_face.expressions[i];
            }
            Process_AutoWink();
            ProcessModifyEye();
            Process_ModifyExpression();
            Process_SendData2TalkingHead();
            Process_Adjust();
            Process_SimulationCapture();
            if (m_process_fade_enable)
            {
                Process_FadeInOut();
            }
            Process_ExtendData();
            // With expression driving off, this frame's processed values are discarded and the
            // previous frame's expressions and expressions_before are copied back. The face stays
            // frozen at its last driven state while body and hand data keep updating.
            if (!m_drive_exp)
            {
                for (int i = 0; i < m_last_face.expressions.Length; i++)
                {
                    m_cur_face.expressions[i] = m_last_face.expressions[i];
                    m_cur_face.expressions_before[i] = m_last_face.expressions_before[i];
                }
            }
        }

        KsFaceInfo m_last_face, m_cur_face;
        KsBodyInfo m_last_body, m_cur_body;
        KsHandInfo m_last_left_hand, m_cur_left_hand;
        KsHandInfo m_last_right_hand, m_cur_right_hand;

        AvatarFader m_fader = new AvatarFader();
        bool m_process_fade_enable = true;
        /// <summary>
        /// When false, Process_FadeInOut is skipped entirely, including the fader's speed
        /// calculation.
        /// </summary>
        public bool Process_FadeEnable
        {
            get { return m_process_fade_enable; } set { m_process_fade_enable = value; }
        }

        void Process_FecthData()
        {
            // UpdateInfo runs before the SDK's info values are read below.
            m_sdk.UpdateInfo();

            // On the first frame there is no previous data, so last and current are both taken
            // from the SDK; after that, the previous current set becomes last before the new
            // values are read.
            if (m_last_face == null)
            {
                m_cur_face = m_last_face = m_sdk.FaceInfo;
                m_cur_body = m_last_body = m_sdk.BodyInfo;
                m_cur_left_hand = m_last_left_hand = m_sdk.LeftHandInfo;
                m_cur_right_hand = m_last_right_hand = m_sdk.RightHandInfo;
            }
            else
            {
                m_last_face = m_cur_face;
                m_last_body = m_cur_body;
                m_last_left_hand = m_cur_left_hand;
                m_last_right_hand = m_cur_right_hand;

                m_cur_face = m_sdk.FaceInfo;
                m_cur_body = m_sdk.BodyInfo;
                m_cur_left_hand = m_sdk.LeftHandInfo;
                m_cur_right_hand = m_sdk.RightHandInfo;
            }
        }

        /// <summary>
        /// Returns true when no usable face is seen: the rect has fewer than four values, all four
        /// rect values are below 1e-6, or yaw or pitch exceeds its lipSyncSetting limit in absolute
        /// value. For example, an all-zero rect, or yaw 40 against a limit of 30, returns true.
        /// </summary>
        bool CheckFaceExist(float[] faceRect, float faceYaw, float facePitch)
        {
            bool ret = false;
            float thresh = 1e-6f;
            if (faceRect.Length < 4)
            {
                ret = true;
            }
            else
            {
                ret = faceRect[0] < thresh && faceRect[1] < thresh && faceRect[2] < thresh && faceRect[3] < thresh;
            }
            ret = ret || Mathf.Abs(faceYaw) > Config.GlobalConfigData.GlobalConfig().lipSyncSetting.noFaceYawAngle || Mathf.Abs(facePitch) > Config.GlobalConfigData.GlobalConfig().lipSyncSetting.noFacePitchAngle;
            return ret;
        }

        void Process_AutoWink()
        {
            // The result is stored as m_noface_wink, so losing the face turns on automatic
            // blinking.
            m_noface_wink = CheckFaceExist(m_cur_face.rect, m_cur_face.yaw, m_cur_face.pitch);
            if (m_auto_wink || m_noface_wink)
            {
                if (m_coroutine_wink == null)
                {
                    // Values used when blinking starts from here: 5 seconds between blinks and a
                    // 0.175 ramp length.
                    float rate = 5f;
                    float wink_speed = 0.175f;
                    m_coroutine_wink = GetAutoWindValue(rate, wink_speed);
                    StartCoroutine(m_coroutine_wink);
                }
            }
            else if (!m_auto_wink && !m_noface_wink && m_coroutine_wink != null)
            {
                StopCoroutine(m_coroutine_wink);
                m_coroutine_wink = null;
            }
        }

        void ProcessModifyEye()
        {
            for (int i = 0; i < (int)VCFExpressionIndex.ARKit_EXPRESSION_COUNT; i++)
            {
                // During auto or no-face blinking, the tracked blink is replaced by m_eye_wink.
                // Otherwise it is rescaled so that values up to m_eye_scale*0.5 map to 0; with the
                // default 0.33, a raw 0.5 becomes (0.5-0.165)/0.835, about 0.40.
                if (i == (int)VCFExpressionIndex.eyeBlinkLeft || i == (int)VCFExpressionIndex.eyeBlinkRight)
                {
                    if (m_auto_wink || m_noface_wink)
                    {
                        m_cur_face.expressions[i] = m_eye_wink;
                    }
                    else
                    {
                        m_cur_face.expressions[i] = remap(m_cur_face.expressions[i], m_eye_scale * 0.5f, 1.0f);
                    }
                }
                else if (i == (int)VCFExpressionIndex.eyeWideLeft || i == (int)VCFExpressionIndex.eyeWideRight)
                {
                    // Only the part of eyeWide above 0.6 survives: 0.8 becomes 0.2, and anything
                    // at or below 0.6 becomes 0.
                    m_cur_face.expressions[i] = remap(m_cur_face.expressions[i] - 0.6f, 0, 1);
                }
                else if (i == (int)VCFExpressionIndex.eyeLookUpLeft ||
                    i == (int)VCFExpressionIndex.eyeLookDownLeft ||
                    i == (int)VCFExpressionIndex.eyeLookOutLeft ||
                    i == (int)VCFExpressionIndex.eyeLookInLeft ||
                    i == (int)VCFExpressionIndex.eyeLookUpRight ||
                    i == (int)VCFExpressionIndex.eyeLookDownRight ||
                    i == (int)VCFExpressionIndex.eyeLookOutRight ||
                    i == (int)VCFExpressionIndex.eyeLookInRight)
                {
                    if (!m_use_crop)
                    {
                        m_cur_face.expressions[i] = 0f;
                    }
                }
            }
            // Eye sync sets both blink values to the larger one, so 0.3 and 0.7 both become 0.7;
            // it is skipped during automatic blinking, where both already share m_eye_wink.
            if (!m_auto_wink && !m_noface_wink && m_eye_sync)
            {
                float v = Mathf.Max(m_cur_face.expressions[(int)VCFExpressionIndex.eyeBlinkLeft], m_cur_face.expressions[(int)VCFExpressionIndex.eyeBlinkRight]);
                m_cur_face.expressions[(int)VCFExpressionIndex.eyeBlinkLeft] = m_cur_face.expressions[(int)VCFExpressionIndex.eyeBlinkRight] = v;
            }

            // Vertical gaze is halved after the crop check, so values zeroed there stay zero.
            m_cur_face.expressions[(int)VCFExpressionIndex.eyeLookDownLeft] *= 0.5f;
            m_cur_face.expressions[(int)VCFExpressionIndex.eyeLookDownRight] *= 0.5f;

            m_cur_face.expressions[(int)VCFExpressionIndex.eyeLookUpLeft] *= 0.5f;
            m_cur_face.expressions[(int)VCFExpressionIndex.eyeLookUpRight] *= 0.5f;
        }


        public FastApiAdjuster m_fast_api_adjuster = new FastApiAdjuster();
        /// <summary>
        /// A Unity-serialized field, so it is assigned in the Inspector; Process_ModifyExpression
        /// evaluates it every frame for roles other than 1 and 5.
        /// </summary>
        public AnimationCurve mouthOpenCurve;
        void Process_LipsyncProcess()
        {
            if (Config.GlobalConfigData.UserFunEnabled(Config.FuncId.LipSync, Login.UserData.Data.user.id))
            {
                // OverrideExpression reads both the current and last faces and can update
                // m_volume_too_small_scale by reference; the post-process step then edits the
                // expression array in place.
                FaceAudioBlend.UpdateDriveEnable(m_cur_face);
                LipSync.LipSyncHandler.GetInstance().OverrideExpression(m_cur_face, m_last_face, ref m_volume_too_small_scale);
                LipSync.LipSyncHandler.GetInstance().OverrideExpressionPostProcess(m_cur_face.expressions);
            }
        }


        void Process_ModifyExpression()
        {
            // The raw jawOpen is saved so the FastApi branch below can return to it after the
            // role-based reshaping.
            float jawOpenValue = m_cur_face.expressions[(int)VCFExpressionIndex.jawOpen];
            // For roleType 1 and 5, jawOpen becomes clamp(jawOpen*1.5 - mouthClose), is then
            // doubled and clamped, and mouthClose is cleared. Example: jaw 0.3 and close 0.1 give
            // 0.35, then 0.7.
            if (AppMain.SceneData.data.cache.roleType == 1 ||
                AppMain.SceneData.data.cache.roleType == 5)
            {
                float add_value = 1.5f;
                m_cur_face.expressions[(int)VCFExpressionIndex.jawOpen] = Mathf.Clamp(m_cur_face.expressions[(int)VCFExpressionIndex.jawOpen] * add_value
                    - m_cur_face.expressions[(int)VCFExpressionIndex.mouthClose], 0, 1);
                m_cur_face.expressions[(int)VCFExpressionIndex.jawOpen] = Mathf.Clamp(m_cur_face.expressions[(int)VCFExpressionIndex.jawOpen] * 2, 0, 1);
                m_cur_face.expressions[(int)VCFExpressionIndex.mouthClose] = 0;
            }
            else
            {
                // Other roles evaluate mouthOpenCurve on the open amount minus mouthClose, then
                // add mouthClose back.
                m_cur_face.expressions[(int)VCFExpressionIndex.jawOpen] = mouthOpenCurve.Evaluate(m_cur_face.expressions[(int)VCFExpressionIndex.jawOpen] - m_cur_face.expressions[(int)VCFExpressionIndex.mouthClose]) + m_cur_face.expressions[(int)VCFExpressionIndex.mouthClose];
            }
            // The array is indexed at ARKit_EXPRESSION_COUNT itself, so expressions has at least
            // one slot past the ARKit set; that slot and cheekPuff are cleared every frame.
            m_cur_face.expressions[(int)VCFExpressionIndex.ARKit_EXPRESSION_COUNT] = 0;
            m_cur_face.expressions[(int)VCFExpressionIndex.cheekPuff] = 0;

            LipSync.LipSyncHandler lipSyncHandler = LipSync.LipSyncHandler.GetInstance();
            // When lip sync drives through FastApi, jawOpen returns to its value from before this
            // method and FastApiAdjuster edits the face. Then every ARKit entry except the last
            // moves 40% of the way from last frame's value toward the new one: last 0.2 and new
            // 0.7 give 0.4.
            if (lipSyncHandler.m_DriveEnable && lipSyncHandler.m_DriveType == LipSync.LipSyncHandler.DriveType.FastApi)
            {
                m_cur_face.expressions[(int)VCFExpressionIndex.jawOpen] = jawOpenValue;
                m_fast_api_adjuster.Adjust_Expression(m_cur_face, m_last_face);
                for (int i = 0; i < (int)VCFExpressionIndex.ARKit_EXPRESSION_COUNT - 1; i++)
                {
                    m_cur_face.expressions[i] = Mathf.Lerp(m_last_face.expressions[i], m_cur_face.expressions[i], 0.4f);
                }
                // This pass multiplies those same entries by the m_volume_too_small_scale that
                // Process_LipsyncProcess set this frame.
                for (int i = 0; i < (int)VCFExpressionIndex.ARKit_EXPRESSION_COUNT - 1; i++)
                {
                    m_cur_face.expressions[i] = Mathf.Lerp(m_cur_face.expressions[i], m_cur_face.expressions[i], 0.2f);
                    m_cur_face.expressions[i] *= m_volume_too_small_scale;
                }
            }
        }

        void Process_SendData2TalkingHead()
        {
            // Passed by reference, so the call can replace m_cur_face; every later step works on
            // whatever it leaves there.
            Mocap4Face.TalkingHeadHandler.getOriginFaceInfo(ref m_cur_face);
        }

        void Process_FadeInOut()
        {
            // CalSpeed reads this frame's face and body validity. FadeInOut receives all eight
            // infos by reference and may replace any of them, including the last-frame set.
            m_fader.CalSpeed(m_cur_face.IsValid(), m_cur_body.valid, m_use_body);
            m_fader.FadeInOut(m_use_body, ref m_last_face, ref m_last_body, ref m_last_left_hand, ref m_last_right_hand,
                ref m_cur_face, ref m_cur_body, ref m_cur_left_hand, ref m_cur_right_hand);
        }
        void Process_Adjust()
        {
            // Runs after expression shaping and before simulation capture, so the adjuster sees
            // the shaped expressions.
            m_adjuster.SaveAndAdjust(m_cur_face);
        }
        public bool UseBodyInFade()
        {
            return m_fader.UseBody();
        }

        void Process_RecognizeEmotion()
        {
        }

        void Process_ExtendData()
        {
            // Runs after fading, so the extended data reflects the faded face and this frame's
            // volume scale.
            m_extend_data.Update(m_cur_face, m_volume_too_small_scale);
        }

        void Process_SimulationCapture()
        {
            // Skipped when simulation capture is disabled or when no RealisticMotionsHandler
            // instance exists; the handler also receives the expression-drive and crop flags.
            if (m_simulation_capture)
            {
                RealisticMotionsHandler realistic_motions_handler = RealisticMotionsHandler.GetInstance();
                if (realistic_motions_handler != null)
                {
                    realistic_motions_handler.ProcessKsFaceInfo(m_cur_face, m_drive_exp, m_use_crop);
                }
            }
        }

        /// <summary>
        /// Linear map of v from the range v0..v1 onto 0..1, clamped: values on the far side of v0
        /// give 0 and values past v1 give 1. Reversed ranges work too: remap(-0.4, 0, -1) is 0.4
        /// and remap(0.3, 0, -1) is 0.
        /// </summary>
        float remap(float v, float v0, float v1)
        {
	        if ((v - v0) * (v1 - v0) < 0)
            {
		        return 0.0f;
	        }
            else if ((v - v1) * (v0 - v1) < 0)
            {
		        return 1.0f;
	        }
            else
            {
		        return (v-v0)/(v1-v0);
	        }
        }

        /// <summary>
        /// Picks the viseme in m_VisemeStoreOVR with the largest Lipsync_FastApiDistance from
        /// in_exp, then copies its values into out_exp only where m_ExpMaskOVR is true; unmasked
        /// entries keep what out_exp already held.
        /// </summary>
        void Lipsync_FastApiByOculus(float[] in_exp, ref float[] out_exp)
        {
            LipSync.LipSyncHandler lipsync_handler = LipSync.LipSyncHandler.GetInstance();
            LipSync.VismeInfo[] vismes = lipsync_handler.m_VisemeStoreOVR.vismes;
            bool[] expMask = lipsync_handler.m_ExpMaskOVR;
            float max_distance = -1.0f;
            int max_index = -1;
            for (int i = 0; i < vismes.Length; i ++)
            {
                float dis = Lipsync_FastApiDistance(in_exp, vismes[i].exp, expMask);
                if (dis > max_distance)
                {
                    max_distance = dis;
                    max_index = i;
                }
            }
            for (int i = 0; i < out_exp.Length; i ++)
            {
                if (expMask[i])
                {
                    out_exp[i] = vismes[max_index].exp[i];
                }
            }
        }

        /// <summary>
        /// Squared difference over jawOpen and mouthPucker only, with jawOpen scaled by 4 on a and
        /// by 2 on b. Example: jaw 0.2 against 0.3 gives 0.8-0.6 = 0.2, adding 0.04.
        /// </summary>
        float Lipsync_FastApiDistance(float[] a, float[] b, bool[] mask)
        {
            float sum = 0.0f;
            for (int i = 0; i < (int)VCFExpressionIndex.ARKit_EXPRESSION_COUNT-1; i++)
            {
                float tmp_a = a[i];
                float tmp_b = b[i];
                if (i == (int)VCFExpressionIndex.jawOpen)
                {
                    tmp_a *= 4;
                    tmp_b *= 2;
                }
                if (i == (int)VCFExpressionIndex.jawOpen || i == (int)VCFExpressionIndex.mouthPucker)
                {
                    sum += (tmp_a - tmp_b)*(tmp_a - tmp_b);
                }
            }
            return sum;
        }

        public class KsExtendData
        {
            /// <summary>
            /// miscs and extend_exps take their lengths from the DataDefine option lists, which
            /// must be at least as long as the number of entries Update writes.
            /// </summary>
            public float[] miscs;
            public float[] extend_exps;
            public float[] yuanyin_exps;
            /// <summary>
            /// Previous smoothed vowel values, kept between updates for frame-to-frame smoothing.
            /// </summary>
            float[] yuanyin_exps_pre;

            public KsExtendData()
            {
                yuanyin_exps = new float[10];
                yuanyin_exps_pre = new float[10];
            }

            public void Update(KsFaceInfo cur_face, float volume_too_small_scale)
            {
                float[] exps = cur_face.expressions;

                miscs = new float[DataDefine.ksface_miscs_options.Length];
                int index = 0;
                // Head angles are split into one-sided 0..1 values: remap(pitch, 0, -1) is nonzero
                // only for negative pitch, and remap(pitch, 0, 1) only for positive pitch. The
                // roll and pitch pairs appear twice, followed by eight eye-look values clamped to
                // 0..1.
                miscs[index++] = remap(cur_face.pitch, 0, -1);
                miscs[index++] = remap(cur_face.pitch, 0, 1);
                miscs[index++] = remap(cur_face.yaw, 0, 1);
                miscs[index++] = remap(cur_face.yaw, 0, -1);
                miscs[index++] = remap(cur_face.roll, 0, 1);
                miscs[index++] = remap(cur_face.roll, 0, -1);
                miscs[index++] = remap(cur_face.roll, 0, 1);
                miscs[index++] = remap(cur_face.roll, 0, -1);
                miscs[index++] = remap(cur_face.pitch, 0, -1);
                miscs[index++] = remap(cur_face.pitch, 0, 1);
                miscs[index++] = remap(exps[(int)VCFExpressionIndex.eyeLookUpLeft], 0, 1);
                miscs[index++] = remap(exps[(int)VCFExpressionIndex.eyeLookDownLeft], 0, 1);
                miscs[index++] = remap(exps[(int)VCFExpressionIndex.eyeLookInLeft], 0, 1);
                miscs[index++] = remap(exps[(int)VCFExpressionIndex.eyeLookOutLeft], 0, 1);
                miscs[index++] = remap(exps[(int)VCFExpressionIndex.eyeLookUpRight], 0, 1);
                miscs[index++] = remap(exps[(int)VCFExpressionIndex.eyeLookDownRight], 0, 1);
                miscs[index++] = remap(exps[(int)VCFExpressionIndex.eyeLookInRight], 0, 1);
                miscs[index++] = remap(exps[(int)VCFExpressionIndex.eyeLookOutRight], 0, 1);

                extend_exps = new float[DataDefine.ksface_extend_options.Length];
                index = 0;
                // Raw yaw, raw pitch and negated roll, written twice in a row.
                extend_exps[index++] = cur_face.yaw;
                extend_exps[index++] = cur_face.pitch;
                extend_exps[index++] = -cur_face.roll;
                extend_exps[index++] = cur_face.yaw;
                extend_exps[index++] = cur_face.pitch;
                extend_exps[index++] = -cur_face.roll;
                extend_exps[index++] = (exps[(int)VCFExpressionIndex.mouthDimpleLeft] + exps[(int)VCFExpressionIndex.mouthDimpleRight]) * 0.5f;
                // dimple measures how far the summed dimples exceed 1, doubled and clamped. Left
                // and right at 0.7 give 0.8, so the next two eye-openness values are scaled by
                // 0.2.
                float dimple = Math.Min(Math.Max((exps[(int)VCFExpressionIndex.mouthDimpleLeft] + exps[(int)VCFExpressionIndex.mouthDimpleRight] - 1f) * 2f, 0f), 1f);
                extend_exps[index++] = (1f - exps[(int)VCFExpressionIndex.eyeBlinkLeft]) * (1f - dimple);
                extend_exps[index++] = (1f - exps[(int)VCFExpressionIndex.eyeBlinkRight]) * (1f - dimple);
                extend_exps[index++] = 1f - exps[(int)VCFExpressionIndex.eyeBlinkLeft];
                extend_exps[index++] = 1f - exps[(int)VCFExpressionIndex.eyeBlinkRight];
                // Horizontal gaze: positive when both eyes turn toward the left-out and right-in
                // side, negative the other way. The next entry does the same for up minus down.
                extend_exps[index++] = (exps[(int)VCFExpressionIndex.eyeLookOutLeft] + exps[(int)VCFExpressionIndex.eyeLookInRight]) * 0.5f
                    - (exps[(int)VCFExpressionIndex.eyeLookInLeft] + exps[(int)VCFExpressionIndex.eyeLookOutRight]) * 0.5f;
                extend_exps[index++] = (exps[(int)VCFExpressionIndex.eyeLookUpLeft] + exps[(int)VCFExpressionIndex.eyeLookUpRight]) * 0.5f
                    - (exps[(int)VCFExpressionIndex.eyeLookDownLeft] + exps[(int)VCFExpressionIndex.eyeLookDownRight]) * 0.5f;
                // Average eyeWide minus 1, so eyeWide values from 0 to 1 give -1 to 0.
                extend_exps[index++] = (exps[(int)VCFExpressionIndex.eyeWideLeft] + exps[(int)VCFExpressionIndex.eyeWideRight]) * 0.5f - 1f;
                extend_exps[index++] = exps[(int)VCFExpressionIndex.browInnerUp] - exps[(int)VCFExpressionIndex.browDownLeft];
                extend_exps[index++] = exps[(int)VCFExpressionIndex.browInnerUp] - exps[(int)VCFExpressionIndex.browDownLeft];
                extend_exps[index++] = exps[(int)VCFExpressionIndex.browInnerUp] - exps[(int)VCFExpressionIndex.browDownRight];
                extend_exps[index++] = exps[(int)VCFExpressionIndex.browInnerUp] - exps[(int)VCFExpressionIndex.browDownRight];
                extend_exps[index++] = (exps[(int)VCFExpressionIndex.mouthSmileLeft] + exps[(int)VCFExpressionIndex.mouthSmileRight]) * 0.5f
                    - (exps[(int)VCFExpressionIndex.mouthFrownLeft] + exps[(int)VCFExpressionIndex.mouthFrownRight]) * 0.5f;
                extend_exps[index++] = exps[(int)VCFExpressionIndex.jawOpen];
                extend_exps[index++] = 1f - exps[(int)VCFExpressionIndex.mouthPucker];
                // Time-based waves: triangle waves between 0 and 1 with periods of 2, 6, 10 and 20
                // seconds, then sawtooth ramps from 0 to 1 over 1, 3, 5 and 10 seconds. At
                // Time.time 1.5, the first triangle is 0.5 and the first sawtooth is 0.5.
                extend_exps[index++] = Math.Abs(Time.time % 2f - 1f);
                extend_exps[index++] = Math.Abs(Time.time / 3f % 2f - 1f);
                extend_exps[index++] = Math.Abs(Time.time / 5f % 2f - 1f);
                extend_exps[index++] = Math.Abs(Time.time / 10f % 2f - 1f);
                extend_exps[index++] = Time.time % 1f;
                extend_exps[index++] = Time.time / 3f % 1f;
                extend_exps[index++] = Time.time / 5f % 1f;
                extend_exps[index++] = Time.time / 10f % 1f;
                // Every ARKit expression is copied in order, then -100000f closes the list.
                for (int i = 0; i < (int)VCFExpressionIndex.ARKit_EXPRESSION_COUNT; i++)
                {
                    extend_exps[index++] = exps[i];
                }
                extend_exps[index++] = -100000f;

                fastApi51_5(cur_face, volume_too_small_scale);
            }

            void fastApi51_5(KsFaceInfo cur_face, float volume_too_small_scale)
            {
                // Six template rows of 16 values each; each column pairs with the expression index
                // at the same position in exp_indices.
                float[,] vowel_templates = new float[,] {
                    { 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f },
                    { 0.06410512f, 0.115352f, 0.05349997f, 0.02761631f, 0.02864614f, 0.1997458f, 0.310945f, 0.01974504f, 0.2620291f, 0.02891337f, 0.05821002f, 0.04668367f, 0.1832849f, 0.1272335f, 0.1984494f, 0.06948224f },
                    { 0.05583136f, 0.08383135f, 0.04944989f, 0.03094919f, 0.03173971f, 0.1859809f, 0.2251374f, 0.02137607f, 0.2916394f, 0.03336373f, 0.05752785f, 0.05561738f, 0.2033761f, 0.099606f, 0.1841052f, 0.05563059f },
                    { 0.06988001f, 0.1413931f, 0.06154629f, 0.02246154f, 0.02231629f, 0.2223127f, 0.3865814f, 0.01673613f, 0.2662186f, 0.02777418f, 0.05796977f, 0.03635827f, 0.1863869f, 0.1287749f, 0.2099867f, 0.08042979f },
                    { 0.02910535f, -0.00705736f, 0.03682127f, 0.04580797f, 0.04280432f, 0.1634418f, -0.00734136f, 0.02634324f, 0.337584f, 0.04712882f, 0.06195189f, 0.09991431f, 0.2378842f, 0.05675695f, 0.1279025f, 0.01711205f },
                    { -0.02809903f, -0.1845993f, 0.02331723f, 0.08628704f, 0.07825448f, 0.1152812f, -0.5293481f, 0.03922687f, 0.5354561f, 0.08959015f, 0.07986633f, 0.1944184f, 0.3717079f, -0.1821753f, 0.02225185f, -0.1011559f }
                };
                int[] exp_indices = new int[] { 22, 24, 26, 27, 28, 31, 33, 35, 37, 39, 40, 41, 42, 43, 45, 47 };
                // Matching uses expressions_origin, the snapshot taken in Process_Main before eye
                // and mouth shaping.
                float[] exps = cur_face.expressions_origin;

                // Picks the nearest template by squared Euclidean distance; a tie keeps the
                // earlier row, and row 0 is kept if no distance falls below 10000.
                float min_distance = 10000f;
                int min_index = 0;
                for (int i = 0; i < 6; i++)
                {
                    float distance = 0f;
                    for (int k = 0; k < 16; k++)
                    {
                        int exp_index = exp_indices[k];
                        distance += (exps[exp_index] - vowel_templates[i, k]) * (exps[exp_index] - vowel_templates[i, k]);
                    }
                    if (distance < min_distance)
                    {
                        min_distance = distance;
                        min_index = i;
                    }
                }

                // Row min_index gives ten targets: the first five are scaled by
                // m_volume_too_small_scale and the last five by its square.
                float[,] vowel_weights = new float[,] {
                    { 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f },
                    { 1f, 0f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, 0f },
                    { 0.2f, 0.7f, 0f, 0f, 0f, 0f, 1f, 0f, 0f, 0f },
                    { 0f, 0f, 0.7f, 0f, 0f, 0f, 0f, 1f, 0f, 0f },
                    { 0f, 0f, 0f, 1f, 0f, 0f, 0f, 0f, 1f, 0f },
                    { 0f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, 0f, 1f }
                };
                for (int i = 0; i < 5; i++)
                {
                    yuanyin_exps[i] = vowel_weights[min_index, i] * volume_too_small_scale;
                }
                // Each output moves 30% of the way from its previous value. With scale 0.5 and row
                // 1 chosen from rest, yuanyin_exps[0] targets 0.5 and becomes 0.15, and
                // yuanyin_exps[5] targets 0.25 and becomes 0.075.
                for (int i = 0; i < 5; i++)
                {
                    yuanyin_exps[i] = Mathf.Lerp(yuanyin_exps_pre[i], yuanyin_exps[i], 0.3f);
                    yuanyin_exps_pre[i] = yuanyin_exps[i];
                }
                for (int i = 5; i < 10; i++)
                {
                    yuanyin_exps[i] = vowel_weights[min_index, i] * volume_too_small_scale * volume_too_small_scale;
                }
                for (int i = 5; i < 10; i++)
                {
                    yuanyin_exps[i] = Mathf.Lerp(yuanyin_exps_pre[i], yuanyin_exps[i], 0.3f);
                    yuanyin_exps_pre[i] = yuanyin_exps[i];
                }
            }

            /// <summary>
            /// The same clamped linear map as the handler's remap; the nested class keeps its own
            /// copy and does not call the outer one.
            /// </summary>
            float remap(float v, float v0, float v1)
            {
                if ((v - v0) * (v1 - v0) < 0)
                {
                    return 0.0f;
                }
                else if ((v - v1) * (v0 - v1) < 0)
                {
                    return 1.0f;
                }
                else
                {
                    return (v - v0) / (v1 - v0);
                }
            }
        }
    }
}
