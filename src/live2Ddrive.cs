/*
 * Drives a Live2D Cubism model every frame, either from face-tracking data or, when isMapping is
 * set, by resetting all parameters to defaults and holding one chosen parameter at a configured
 * maximum. Start caches the model's parameters, parts, drawables and canvas info, scales the
 * current role's first child to the canvas, builds the special-expression table from the role's
 * pose set, and turns every motion JSON under the role's motion folder into an animation clip.
 * Special expressions are toggled by coroutines that step each entry's curValue toward its on or
 * off value, and Update writes those values into the model together with the tracked eye, brow,
 * mouth, head, body and breath parameters. Action methods play the loaded clips through an
 * Animation component added during setup, resetting parameters before each play. live2DRole must
 * be assigned before Start runs, since the expression and action setup read it.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LipSync;
using Live2D.Cubism.Core;
using Live2D.Cubism.Framework.Json;
using UnityEngine;
using PelsaNia;
using AppMain;

public class live2Ddrive : MonoBehaviour {

    #region live2D相关参数
    /// <summary>
    /// Live2D Model Parameters  
    /// </summary>
    public CubismParameter[] Parameters { get; set; }

    /// <summary>
    /// Live2D Model Parts  
    /// </summary>
    private CubismPart[] Parts;

    /// <summary>
    /// 当前Drawable控制器
    /// </summary>
    private CubismDrawable[] Drawables;

    /// <summary>
    /// Live2D Canvas Info
    /// </summary>
    public CubismCanvasInformation _canvasInformation;
    /// <summary>
    /// live2d角色实体
    /// </summary>
    [HideInInspector]
    public AppMain.Live2DRole live2DRole;
    /// <summary>
    /// When true, Update ignores face tracking, resets every parameter to its default each frame
    /// and applies only the blend shape chosen through PlayExpBlendShape.
    /// </summary>
    [HideInInspector]
    public bool isMapping;

    /// <summary>
    /// Index into both Parameters and the role's bsInfo list; -1 means no blend shape is applied in
    /// mapping mode.
    /// </summary>
    private int expIndex = -1;
    //数字人应用 动作相关
    private int actionIndex = -1;
    /// <summary>
    /// Filled in the same order as motionJsons, so clips[i] and motionJsons[i] come from the same
    /// file.
    /// </summary>
    public List<AnimationClip> clips = new List<AnimationClip>();
    private List<CubismMotion3Json> motionJsons = new List<CubismMotion3Json>();

    //data for breath
    float timeSpend = 0.0f;
    /// <summary>
    /// Length in seconds of one breath cycle; re-randomised between 4 and 4.2 at the end of each
    /// cycle so the breathing does not repeat exactly.
    /// </summary>
    float duration = 4.0f;

    /// <summary>
    /// scale value for live2d model
    /// </summary>
    const float scaleRef = 2;
    /// <summary>
    /// offsetY for live2d model
    /// </summary>
    const float offsetY = -1.2f;
    /// <summary>
    /// 保存pose3.json文件 和 合成界面js load配置参数的字典
    /// </summary>
    public Dictionary<string, float> specialPoseLoadDict;
    /// <summary>
    /// 特殊动作字典
    /// </summary>
    public Dictionary<int, SpecialExp> specialExpDict;
    #endregion
    /// <summary>
    /// 特殊动作类
    /// </summary>
    [Serializable]
    public class SpecialExp
    {
        /// <summary>
        /// Id of the model parameter this entry writes, looked up with FindById in Update.
        /// </summary>
        public string expName;
        /// <summary>
        /// Parameter value when the expression is fully on; the animation treats onValue as the
        /// upper end and offValue as the lower end.
        /// </summary>
        public float onValue;
        /// <summary>
        /// 闭合状态的数值
        /// </summary>
        public float offValue;

        /// <summary>
        /// Value written into the model every frame; stepped toward onValue or offValue by
        /// SpeExpAnimation.
        /// </summary>
        public float curValue;
    }

    #region Builtin esb修改器
    /// <summary>
    /// 左眼睁开程度：-1：闭合   1：张开
    /// </summary>
    [Range(-1, 1)]
    public float eyeLeft = 1;

    /// <summary>
    /// 右眼睁开程度：-1：闭合   1：张开
    /// </summary>
    [Range(-1, 1)]
    public float eyeRight = 1;

    /// <summary>
    /// 左眉：-1：下   1：上
    /// </summary>
    [Range(-1, 1)]
    public float browLeft = 1;

    /// <summary>
    /// 右眉：-1：下   1：上
    /// </summary>
    [Range(-1, 1)]
    public float browRight = 1;

    /// <summary>
    /// 嘴巴张开程度：-1：闭   1：开
    /// </summary>
    [Range(-1, 1)]
    public float mouthY = 1;

    /// <summary>
    /// 嘴角动作：-1：左   1：右
    /// </summary>
    [Range(-1, 1)]
    public float mouthX = 1;

    #endregion

    void Start() {

        // The model components must be cached before scaleLive2D, which reads _canvasInformation,
        // and before Update, which walks Parameters.
        Parameters = this.FindCubismModel(true).Parameters;
        Parts = this.FindCubismModel(true).Parts;
        Drawables = this.FindCubismModel(true).Drawables;
        _canvasInformation = this.FindCubismModel(true).CanvasInformation;
        // resetParam and the mapping branch of Update call Start again when Parameters is still
        // null, so this setup can run more than once.
        specialPoseLoadDict = new Dictionary<string, float>();
        scaleLive2D();
        InitSpecialExp();
        InitSpecialAction();

    }

    /// <summary>
    /// 初始化特殊表情信息
    /// </summary>
    void InitSpecialExp() {
        // Keys run from 1 to the pose count; key 0 is left free because the PlaySpeExp and
        // StopSpeExp methods treat 0 as stop all.
        specialExpDict?.Clear();
        specialExpDict = new Dictionary<int, SpecialExp>();
        if (live2DRole.specialPosesSet != null) {
            for (int i = 0; i < live2DRole.specialPosesSet.Count; i++) {
                // Example: a pose set of three entries gives keys 1, 2 and 3, each starting at its
                // off value so the first PlaySpeExp call animates it on.
                specialExpDict[i + 1] = new SpecialExp {
                    expName = live2DRole.specialPosesSet[i].poseName,//pose id
                    onValue = live2DRole.specialPosesSet[i].onParam,//pose 开启表情值
                    offValue = live2DRole.specialPosesSet[i].offParam,//pose 闭合表情值
                    curValue = live2DRole.specialPosesSet[i].offParam//pose设置时必须为闭合值
                };
            }
        }
    }

    void InitSpecialAction() {
        // If the folder is missing, no clips are loaded and no Animation component is added, so
        // the action methods return early unless a child already carries one.
        if (!Directory.Exists(live2DRole.motions)) return;
        // Files are loaded recursively in the order GetFiles returns them, and that order fixes
        // each clip's index.
        string[] motionJsonPaths = Directory.GetFiles(live2DRole.motions, "*.json", SearchOption.AllDirectories);
        int index = 1;
        foreach (string jsonPath in motionJsonPaths) {
            CubismMotion3Json motion3Json = CubismMotion3Json.LoadFrom(File.ReadAllText(jsonPath));
            motionJsons.Add(motion3Json);
            AnimationClip animationClip = MotionJson2Clip(motion3Json);
            animationClip.name = "action";
            if (live2DRole.specialActionsSet != null) {
                // Action ids are matched against a counter that starts at 1, so the entry with id
                // 1 sets the wrap mode of clips[0].
                var action = live2DRole.specialActionsSet.Find(f => f.id == index);
                if (action != null) {
                    animationClip.wrapMode = action.loop ? WrapMode.Loop : WrapMode.Once;
                }
            }
            clips.Add(animationClip);
            index++;
        }
        // The action methods find this component with GetComponentInChildren and return without
        // doing anything when it is absent.
        this.gameObject.AddComponent<Animation>();
    }

    AnimationClip MotionJson2Clip(CubismMotion3Json motion3Json) {
        AnimationClip clip = motion3Json.ToAnimationClip(true, false, true, null);
        return clip;
    }

    /// <summary>
    /// 根据画布初始化Live2dModel大小
    /// </summary>
    void scaleLive2D() {
        // Canvas height converted from pixels to world units; for example 2000 pixels at 1000
        // pixels per unit gives 2 units and a scale ratio of 1.
        float _canvasHeight = _canvasInformation.CanvasHeight / _canvasInformation.PixelsPerUnit;
        float scale_ratio = scaleRef / _canvasHeight;

        Vector3 ownScale = AppMain.RoleManager.roleCurrent.transform.GetChild(0).localScale;
        // The ratio scales the first child of the current role rather than this object, so the
        // model ends up scaleRef units tall regardless of its canvas size.
        AppMain.RoleManager.roleCurrent.transform.GetChild(0).localScale = ownScale * scale_ratio;
        AppMain.RoleManager.roleCurrent.transform.GetChild(0).position = new Vector3(0, offsetY, 0f);
    }

    /// <summary>
    /// 恢复live2D模型初始姿态
    /// </summary>
    public void resetParam() {
        if (Parameters == null) Start();

        foreach (CubismParameter param in Parameters) {
            // Every parameter goes back to its default, clearing values left by tracking or by a
            // stopped animation.
            param.Value = param.DefaultValue;
        }
        foreach (CubismPart part in Parts) {
        }
        this.FindCubismModel(true).Save();
    }

    #region 特殊表情 方法列表


    /// <summary>
    /// 播放满足条件的pose组合
    /// </summary>
    /// <param name="speExpIndex"></param>
    public void PlaySpeExp(int speExpIndex) {
        // Indices above the entry count or below zero are rejected; an index equal to the count is
        // the last entry because keys start at 1.
        if (speExpIndex > specialExpDict.Count || speExpIndex < 0) {
            Debug.Log("该序号 " + speExpIndex + " 无法匹配对应live2d特殊表情");
            return;
        }
        if (speExpIndex == 0) {
            StopAllSpeExp();
            return;
        }
        float offValue = specialExpDict[speExpIndex].offValue;
        float curValue = specialExpDict[speExpIndex].curValue;
        // Acts as a toggle: an entry resting within 0.01 of its off value is animated on, anything
        // else, including a partly raised value, is animated off.
        if (Math.Abs(curValue - offValue) < 0.01f) {
            StartCoroutine(SpeExpAnimation(speExpIndex, curValue, true));
        } else {
            StartCoroutine(SpeExpAnimation(speExpIndex, curValue, false));
        }
    }

    public void PlaySpeExp(int speExpIndex, bool isPlay) {
        if (speExpIndex > specialExpDict.Count || speExpIndex < 0) {
            Debug.Log("该序号 " + speExpIndex + " 无法匹配对应live2d特殊表情");
            return;
        }
        if (speExpIndex == 0) {
            StopAllSpeExp();
            return;
        }
        // Unlike the one-argument overload, the direction is set by isPlay regardless of the
        // current value.
        float curValue = specialExpDict[speExpIndex].curValue;
        StartCoroutine(SpeExpAnimation(speExpIndex, curValue, isPlay));
    }


    /// <summary>
    /// 停止指定表情
    /// </summary>
    /// <param name="speExpIndex"></param>
    public void StopSpeExp(int speExpIndex) {
        if (speExpIndex > specialExpDict.Count || speExpIndex < 0) {
            Debug.Log("该序号 " + speExpIndex + " 无法匹配对应live2d特殊表情");
            return;
        }
        if (speExpIndex == 0) {
            StopAllSpeExp();
            return;
        }
        float onValue = specialExpDict[speExpIndex].onValue;
        float curValue = specialExpDict[speExpIndex].curValue;
        // Only an expression already resting within 0.01 of its on value is animated off; a partly
        // raised one is left as it is.
        if (Math.Abs(curValue - onValue) < 0.01f) {
            StartCoroutine(SpeExpAnimation(speExpIndex, curValue, false));
        }
    }
    /// <summary>
    /// 停止所有播放的表情
    /// </summary>
    void StopAllSpeExp() {
        // Walks keys 1 to Count, matching the numbering set up in InitSpecialExp.
        for (int i = 0; i < specialExpDict.Count; i++) {
            float onValue = specialExpDict[i + 1].onValue;
            float curValue = specialExpDict[i + 1].curValue;
            if (Math.Abs(curValue - onValue) < 0.01f) {
                StartCoroutine(SpeExpAnimation(i + 1, curValue, false));
            }
        }
    }
    /// <summary>
    /// 播放特殊表情Pose 动画协程
    /// </summary>
    /// <param name="speExpIndex"></param>
    /// <param name="curValue"></param>
    /// <param name="isPlay"></param>
    /// <returns></returns>
    private IEnumerator SpeExpAnimation(int speExpIndex, float curValue, bool isPlay) {
        float onValue = specialExpDict[speExpIndex].onValue;
        float offValue = specialExpDict[speExpIndex].offValue;
        // Change per second is ten times the on-off span, so a pose from 0 to 1 moves 10 per
        // second and finishes in about a tenth of a second, roughly 6 frames at 60 fps.
        float interval = (onValue - offValue) * 10;
        // Storing the value before yielding lets Update write each intermediate step into the
        // model.
        specialExpDict[speExpIndex].curValue = curValue;
        yield return new WaitForEndOfFrame();
        if (isPlay) {
            float newValue = curValue + interval * Time.deltaTime;
            if (newValue < onValue) {
                // Each frame starts a fresh coroutine with the advanced value instead of looping,
                // and the chain ends by snapping curValue to onValue once the next step would
                // reach or pass it.
                StartCoroutine(SpeExpAnimation(speExpIndex, newValue, true));
            } else {
                specialExpDict[speExpIndex].curValue = onValue;
            }
        } else {
            float newValue = curValue - interval * Time.deltaTime;
            if (offValue < newValue) {
                StartCoroutine(SpeExpAnimation(speExpIndex, newValue, false));
            } else {
                // Clamps to offValue so the toggle test in PlaySpeExp finds the entry exactly at
                // rest.
                specialExpDict[speExpIndex].curValue = offValue;
            }
        }
    }
    #endregion
    //重新映射
    float ReMap(float t, float a, float b, float x, float y) {
        // Maps t linearly from the range a to b onto x to y, clamping to the ends; when a equals b
        // the result is y unless t is below a, which gives x.
        float value = 1;
        if (b != a) {
            value = Mathf.Clamp01((t - a) / (b - a));
        } else {
            if (t < a)
                value = 0;
        }
        return (value * (y - x) + x);
    }

    #region 播放动作组接口

    /// <summary>
    /// Index is zero-based here; calling with the index already playing gives -1, which stops the
    /// clip and resets the pose, so a second call with the same index acts as stop.
    /// </summary>
    public void PlayAction(int index) {
        Animation anim = this.GetComponentInChildren<Animation>();
        if (anim == null) {
            return;
        }

        actionIndex = actionIndex != index ? index : -1;
        // Indices at or beyond the clip count also fall back to -1, so an out-of-range request
        // stops the current action.
        actionIndex = clips.Count > 0 && actionIndex < clips.Count ? actionIndex : -1;
        if (actionIndex == -1) {
            anim.Stop();
            resetParam();
            return;
        }
        anim.Stop();
        resetParam();
        var animationClip = clips[actionIndex];
        anim.wrapMode = animationClip.wrapMode;
        // The clip is registered under its own name, which InitSpecialAction sets to action for
        // every clip.
        anim.AddClip(animationClip, animationClip.name);
        anim.clip = animationClip;
        anim.Play();
    }

    /// <summary>
    /// Same as PlayAction without the toggle, so repeating an index restarts that clip instead of
    /// stopping it.
    /// </summary>
    public void PlayActionConst(int index) {
        Animation anim = this.GetComponentInChildren<Animation>();
        if (anim == null) {
            return;
        }

        actionIndex = index;
        actionIndex = clips.Count > 0 && actionIndex < clips.Count ? actionIndex : -1;
        if (actionIndex == -1) {
            anim.Stop();
            resetParam();
            return;
        }
        anim.Stop();
        resetParam();
        var animationClip = clips[actionIndex];
        anim.wrapMode = animationClip.wrapMode;
        anim.AddClip(animationClip, animationClip.name);
        anim.clip = animationClip;
        anim.Play();
    }

    /// <summary>
    /// Stops whatever the Animation component is playing and returns the model to its default pose.
    /// </summary>
    public void StopAction(int index) {
        Animation anim = this.GetComponentInChildren<Animation>();
        if (anim == null) {
            return;
        }
        anim.Stop();
        resetParam();
    }

    /// <summary>
    /// 执行一遍动作
    /// </summary>
    /// <param name="index"></param>
    /// <param name="force">false=动作未播放完时不执行操作</param>
    public void PlayActionOnce(int index, bool force) {
        Animation anim = this.GetComponentInChildren<Animation>();
        if (anim == null) {
            return;
        }

        // Clip index check only; the clip itself is rebuilt below from motionJsons, so the wrap
        // mode stored in clips is left untouched.
        index = clips.Count > 0 && index < clips.Count ? index : -1;
        if (index == -1) {
            anim.Stop();
            resetParam();
            return;
        }
        // Without force, a call made while any clip is still playing is ignored so the current
        // motion can finish.
        if (!force && anim.isPlaying)
            return;

        anim.Stop();
        resetParam();
        var clip = MotionJson2Clip(motionJsons[index]);
        clip.wrapMode = WrapMode.Once;
        // Naming the clip by its index keeps it apart from the clips registered under the name
        // action.
        clip.name = index.ToString();
        anim.wrapMode = WrapMode.Once;
        anim.AddClip(clip, clip.name);
        anim.clip = clip;
        anim.Play();
    }

    public void SetActionLoop(int index, bool loop) {
        // Index is one-based here, unlike PlayAction; for example index 1 changes clips[0].
        index--;
        if (clips.Count <= index) return;
        var animationClip = clips[index];
        // The wrap mode is written into the stored clip, so later PlayAction and PlayActionConst
        // calls keep this loop setting.
        animationClip.wrapMode = loop ? WrapMode.Loop : WrapMode.Once;
        Animation anim = this.GetComponentInChildren<Animation>();
        if (anim == null) {
            return;
        }
        anim.Stop();
        resetParam();
        anim.wrapMode = animationClip.wrapMode;
        anim.AddClip(animationClip, animationClip.name);
        anim.clip = animationClip;
        anim.Play();
    }

    #endregion


    void Update() {

        if (!isMapping) {
            PelsaNiaHandler pelsaNia = PelsaNiaHandler.GetInstance();
            if (pelsaNia == null) return;
            KsFaceInfo faceInfo = pelsaNia.CurFace;
            PelsaNiaHandler.KsExtendData ksExtendData = pelsaNia.CurExtendData;
            // Without a current face and extended data from the tracker, nothing is written this
            // frame and the model keeps its previous values.
            if (faceInfo == null || ksExtendData == null) return;

            if (specialExpDict != null && specialExpDict.Count > 0) {
                List<string> sepList = new List<string>();
                foreach (var sepItem in specialExpDict) {
                    try {
                        // A pose id missing from the model makes this assignment throw; the entry
                        // is skipped and the rest still update.
                        Parameters.FindById(sepItem.Value.expName).Value = sepItem.Value.curValue;
                    } catch (Exception) {
                        sepList.Add(sepItem.Value.expName);
                    }
                }
                if (sepList.Count > 0) {
                    sepList.Clear();
                }
            }

            float[] mouthPos = new float[2];
            LipSyncHandler lipSync = LipSyncHandler.GetInstance();
            // Lip sync through FastApi drives the mouth from vowel weights instead of the tracked
            // mouth shape.
            bool onlyMouth = lipSync.m_DriveEnable && lipSync.m_DriveType == LipSyncHandler.DriveType.FastApi;
            if (onlyMouth) {
                //变形表情 置0
                for (int i = 22; i < 51; i++) {
                    // Zeroes expressions 22 to 50 in place on the tracker's current face object,
                    // including the mouth channels read further down.
                    faceInfo.expressions[i] = 0;
                }

                //混合嘴型
                float[] vowel_exp = PelsaNiaHandler.GetInstance().CurExtendData.yuanyin_exps;
                float[,] mouthStandardPos = new float[5, 2] {
                    {0, 1},//o
                    {0, 0.2f},//u
                    {-0.3f, 0.6f},//i
                    {0.5f, 0.6f},//e
                    {-1, 0.5f},//a
                };
                // Weighted sum of the five vowel positions, using vowel weights 5 to 9; for
                // example an a weight of 1 and all others 0 gives mouthPos (-1, 0.5), a form of -1
                // and an opening of 0.5.
                for (int i = 0; i < 5; i++) {
                    mouthPos[0] += vowel_exp[i + 5] * mouthStandardPos[i, 0];
                    mouthPos[1] += vowel_exp[i + 5] * mouthStandardPos[i, 1];
                }
            }

            foreach (var param in Parameters) {
                if (param.Id == "ParamEyeROpen" || param.Id == "PARAM_EYE_R_OPEN") {
                    // eyeRight moves the eye-open threshold between 0.2 and 0.9; at 1 the
                    // threshold is 0.9, at 0 it is 0.55.
                    float _max = ReMap(eyeRight, -1, 1, 0.2f, 0.9f);
                    // Openness is one minus the blink channel, mapped from 0.2 up to the threshold
                    // onto the parameter's range; with the threshold 0.9, a blink of 0.5 gives
                    // 0.5, which lies 0.3 of 0.7, about 43 percent, of the way from minimum to
                    // maximum.
                    param.Value = ReMap(1 - faceInfo.expressions[9], 0.2f, _max, param.MinimumValue, param.MaximumValue);
                } else if (param.Id == "ParamEyeLOpen" || param.Id == "PARAM_EYE_L_OPEN") {
                    float _max = ReMap(eyeLeft, -1, 1, 0.2f, 0.9f);
                    param.Value = ReMap(1 - faceInfo.expressions[8], 0.2f, _max, param.MinimumValue, param.MaximumValue);
                } else if (param.Id == "ParamBrowRY" || param.Id == "PARAM_BROW_R_Y"
                        || param.Id == "ParamBrowRForm" || param.Id == "PARAM_BROW_R_FORM"
                        || param.Id == "ParamBrowRAngle" || param.Id == "PARAM_BROW_R_ANGLE") {
                    // Raise channel minus the right lowering channel; lowering is amplified by 5
                    // and raising by 1.2 before clamping, then halved, so the brow value stays
                    // between -0.5 and 0.5.
                    float _brow = faceInfo.expressions[2] - faceInfo.expressions[1];
                    _brow = Mathf.Clamp(_brow < 0 ? _brow * 5 : _brow * 1.2f, -1, 1) * 0.5f;
                    float _max = ReMap(browRight, -1, 1, -0.2f, 0.8f);
                    // With browRight at 1 the input range is -0.8 to 0.8, so a neutral brow of 0
                    // maps halfway across the parameter range before being doubled.
                    param.Value = ReMap(_brow, -0.8f, _max, param.MinimumValue, param.MaximumValue) * 2;
                } else if (param.Id == "ParamBrowLY" || param.Id == "PARAM_BROW_L_Y"
                     || param.Id == "ParamBrowLForm" || param.Id == "PARAM_BROW_L_FORM"
                     || param.Id == "ParamBrowLAngle" || param.Id == "PARAM_BROW_L_ANGLE") {
                    float _brow = faceInfo.expressions[2] - faceInfo.expressions[0];
                    _brow = Mathf.Clamp(_brow < 0 ? _brow * 5 : _brow * 1.2f, -1, 1) * 0.5f;
                    float _max = ReMap(browLeft, -1, 1, -0.2f, 0.8f);
                    param.Value = ReMap(_brow, -0.8f, _max, param.MinimumValue, param.MaximumValue) * 2;
                } else if (param.Id == "ParamEyeBallX" || param.Id == "PARAM_EYE_BALL_X") {
                    // Difference of two gaze channels, giving a horizontal eyeball value from -1
                    // to 1.
                    param.Value = faceInfo.expressions[14] - faceInfo.expressions[12]; //[-1,1]
                } else if (param.Id == "ParamEyeBallY" || param.Id == "PARAM_EYE_BALL_Y") {
                    param.Value = faceInfo.expressions[16] - faceInfo.expressions[10];//[-1,1]
                } else if (param.Id == "ParamMouthOpenY" || param.Id == "PARAM_MOUTH_OPEN_Y") {
                    if (onlyMouth) {
                        //歌曲嘴型
                        float _max = ReMap(mouthY, -1, 1, 0, 1);
                        // The vowel opening from mouthPos is mapped from 0 up to a
                        // mouthY-dependent maximum between 0 and 1.
                        param.Value = ReMap(mouthPos[1], 0, _max, param.MinimumValue, param.MaximumValue);
                    } else {
                        float op = faceInfo.expressions[24];
                        float _max = ReMap(mouthY, -1, 1, 0.1f, 1);
                        // Tracked opening is mapped from 0 up to a mouthY-dependent maximum
                        // between 0.1 and 1, then doubled.
                        param.Value = ReMap(op, 0, _max, param.MinimumValue, param.MaximumValue) * 2;
                    }
                } else if (param.Id == "ParamMouthForm" || param.Id == "PARAM_MOUTH_FORM") {
                    if (onlyMouth) {
                        //歌曲嘴型
                        float _max = ReMap(mouthX, -1, 1, -1, 1);
                        param.Value = ReMap(mouthPos[0], -1, _max, param.MinimumValue, param.MaximumValue);
                    } else {
                        // Lerp clamps its factor, so this scale grows from 1 to 2.5 as expression
                        // 31 rises from 0 to 0.2 and stays at 2.5 above that.
                        float scale = Mathf.Lerp(1, 2.5f, faceInfo.expressions[31] * 5);
                        // Expressions 43 and 44 push the form positive and 29 and 30 push it
                        // negative, the negative side weighted by the scale above.
                        float _mouth_form = (faceInfo.expressions[43] + faceInfo.expressions[44]) * 0.8f - (faceInfo.expressions[29] + faceInfo.expressions[30]) * scale;
                        _mouth_form = Mathf.Clamp(_mouth_form, -1, 1) * 0.5f;
                        float _max = ReMap(mouthX, -1, 1, -0.5f, 1);
                        param.Value = ReMap(_mouth_form, -1, _max, param.MinimumValue, param.MaximumValue) * 2;
                    }
                } else if (param.Id == "ParamAngleX" || param.Id == "PARAM_ANGLE_X") {
                    // Head angles arrive in radians and are converted to degrees; for example 0.2
                    // radians gives about 11.5 degrees.
                    param.Value = 180.0f / Mathf.PI * ksExtendData.extend_exps[0];
                } else if (param.Id == "ParamAngleY" || param.Id == "PARAM_ANGLE_Y") {
                    param.Value = 180.0f / Mathf.PI * ksExtendData.extend_exps[1];
                } else if (param.Id == "ParamAngleZ" || param.Id == "PARAM_ANGLE_Z") {
                    param.Value = 180.0f / Mathf.PI * ksExtendData.extend_exps[2];
                } else if (param.Id == "ParamBodyAngleX" || param.Id == "PARAM_BODY_ANGLE_X") {
                    // The body follows the same angle at 30 percent, so 0.2 radians turns the body
                    // about 3.4 degrees.
                    param.Value = (180.0f / Mathf.PI) * ksExtendData.extend_exps[0] * 0.3f;
                } else if (param.Id == "ParamBodyAngleY" || param.Id == "PARAM_BODY_ANGLE_Y") {
                    param.Value = 180.0f / Mathf.PI * ksExtendData.extend_exps[1] * 0.3f;
                } else if (param.Id == "ParamBodyAngleZ" || param.Id == "PARAM_BODY_ANGLE_Z") {
                    param.Value = 180.0f / Mathf.PI * ksExtendData.extend_exps[2] * 0.3f;
                } else if (param.Id == "ParamBreath" || param.Id == "PARAM_BREATH") {
                    timeSpend += Time.deltaTime;
                    if (timeSpend > duration) {
                        // Subtracting the duration instead of resetting to zero keeps leftover
                        // time, so the sine wave continues without a jump.
                        timeSpend -= duration;
                        duration = UnityEngine.Random.Range(4, 4.2f);
                    }
                    // Sine wave between 0 and 1 over one cycle, starting at 0.5.
                    param.Value = 0.5f + 0.5f * Mathf.Sin(timeSpend * Mathf.PI * 2 / duration);
                }
            }
        } else {

            if (Parameters == null) Start();

            foreach (CubismParameter param in Parameters) {
                // Every parameter is reset each frame, so only the blend shape at expIndex differs
                // from the default pose.
                param.Value = param.DefaultValue;
            }
            if (expIndex >= 0 ) {
                // expIndex must be valid for both Parameters and the role's bsInfo list, since the
                // same index reads from both.
                Parameters[expIndex].Value = live2DRole.runtimeConfigInfo.bsInfo[expIndex].max_v;
            }
        }
    }

    /// <summary>
    /// Only stores the index; the mapping branch of Update applies it on the following frames.
    /// </summary>
    public void PlayExpBlendShape(int index) {
        expIndex = index;
    }
}
