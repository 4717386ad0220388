/*
 * Drives a VRM avatar every frame from face and body tracking, and previews single blend shapes.
 * The first LateUpdate that has tracking data calls InitBody, which builds the skeleton drive,
 * turns off the Animator, and collects the skinned meshes. It also sets up colliders and hand IK,
 * detects saved mappings, and sorts the blend-shape names. Each frame, face weights come from one
 * of three sources: the ExpRetarget solver, the role's mapping tables (UpdateRoleBS), or the VRM
 * preset fallback (SetBackBSValue). Skeleton, limb and hand retargeting then run. The
 * PlayExpBlendShape overloads share the playCortinue handle, so a new preview stops the running
 * one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LipSync;
using UnityEngine;
using PelsaNia;

public class vrmDrive : MonoBehaviour
{
    /// <summary>
    /// Stays null until InitBody runs. GetRoleHeight, SkeletonValid and LateUpdate call InitBody
    /// when it is still null.
    /// </summary>
    private HumanSkeletonDrive drive;
    Transform[] trans;
    [HideInInspector]
    public AppMain.VRMRole vrmRole;
    /// <summary>
    /// Set through setStandard. Together with tab index 0, it lets the ExpRetarget path run.
    /// </summary>
    bool standard = true;
    /// <summary>
    /// Recomputed by initRetargetForVroid. It is true when more than five shape names end in an
    /// ExpRetarget suffix.
    /// </summary>
    bool isBsVroid = true;
    SkinnedMeshRenderer[] skins;
    /// <summary>
    /// Maps a shape name to its index in ExpRetarget.bsNames. canBeStandard and
    /// initRetargetForVroid both rebuild it, and a duplicate bs_name in bsInfo makes Add throw.
    /// </summary>
    Dictionary<string, int> expRetargetMap = new Dictionary<string, int>();
    List<VRM.BlendShapeKey> bs = new List<VRM.BlendShapeKey>();
    List<KeyValuePair<VRM.BlendShapeKey, float>> bspair = new List<KeyValuePair<VRM.BlendShapeKey, float>>();
    [HideInInspector]
    public bool isMapping;
    [HideInInspector]
    public bool isMappingMode;
    public AppMain.RuntimeConfig tempRuntimeConfig;
    VRM.VRMBlendShapeProxy mergeBs;
    /// <summary>
    /// False when no clip whose name contains "Look" has values. In that case LateUpdate rotates
    /// the eye bones directly instead.
    /// </summary>
    bool hasEyeBs = false;
    /// <summary>
    /// Set to true when any mapper has at least one mapMeta. Nothing in this class clears it, so a
    /// later InitBody keeps an earlier true.
    /// </summary>
    private bool hasMapped;
    public float shoulderUp;
    DynamicCollideMan dcm = new DynamicCollideMan();
    HandIKMan handIkM = new HandIKMan();


    /// <summary>
    /// SetBackBSValue calls this lazily. It records the proxy's keys, finds the eye blend shapes,
    /// and then rescales the role.
    /// </summary>
    private void Init()
    {
        //驱动表情
        mergeBs = GetComponent<VRM.VRMBlendShapeProxy>();
        var blendShapes = mergeBs.GetValues();
        bs.Clear();
        bspair.Clear();
        foreach (var item in blendShapes)
        {
            bs.Add(item.Key);
            bspair.Add(new KeyValuePair<VRM.BlendShapeKey, float>(item.Key, 0));
        }
        // A Look clip counts only if it drives at least one value, since an empty clip cannot move
        // the eyes.
        hasEyeBs = this.mergeBs.BlendShapeAvatar.Clips.FindAll((VRM.BlendShapeClip f) => { return f.BlendShapeName.Contains("Look"); }).Exists((VRM.BlendShapeClip f) => { return f.Values.Length > 0; });

        //scale vrm
        scaleVRM();
    }

    private void scaleVRM()
    {
        // Scales the role toward a height of 1.4. A role 1.75 tall gives 1.4 / 1.75 = 0.8, which
        // multiplies the current role's local scale. GetRoleHeight may itself run InitBody first.
        var scale = scaleOffset / GetRoleHeight();
        AppMain.RoleManager.roleCurrent.transform.localScale *= scale;
    }

    /// <summary>
    /// True selects the Man retarget type. initRetargetForVroid sets it.
    /// </summary>
    bool manOrWoman = true;
    emotionMan emotion = new emotionMan();
    public void InitBody(bool setT=true)
    {
        // The transforms must be gathered before the drive is built, because the drive receives
        // them.
        trans = GetComponentsInChildren<Transform>();
        drive = new HumanSkeletonDrive(
            GetComponent<Animator>().avatar,
            gameObject,
            trans,
            transform,
            AppMain.SceneData.data.cache.roleName);
        drive.go_model_name = AppMain.SceneData.data.cache.roleName;
        drive.addSMPL(this.gameObject.transform);
        drive.InitRetargeting();
        // Disabling the Animator leaves the bone pose entirely to the drive.
        GetComponent<Animator>().enabled = false;
        // skins must be filled before initRetargetForVroid, which indexes it by idx_mesh.
        skins = GetComponentsInChildren<SkinnedMeshRenderer>();


        if (isDynamicCollider)
        {
            // Collider setup needs the drive already built.
            dcm.autoAddDynamicCollider(this.transform, drive);
            dcm.init(this.transform);
        }
        if (isHandIK)
        {
            // Finger bones are added to the drive before hand IK reads human2skeleton.
            drive.addFingerbones();
            handIkM.Init(this.transform, drive.human2skeleton);
        }

        AppMain.VRMRole vrm = vrmRole;
        if (vrm!=null && vrm.runtimeConfigInfo!=null && vrm.runtimeConfigInfo.bsMapper!=null)
        {
            foreach (var bsMapper in vrm.runtimeConfigInfo.bsMapper) 
            {
                if (bsMapper.mapMetas != null && bsMapper.mapMetas.Count>0)
                {
                    hasMapped = true;
                    break;
                }
            }
        }

        // Applies one drive pass and sets the A-pose before shape classification measures mesh
        // bounds.
        drive.Drive_Main();
        drive.setAPos();
        initRetargetForVroid();
    }

    public bool canBeStandard()
    {
        // Uses the same matching as initRetargetForVroid and overwrites expRetargetMap as a side
        // effect. Matching ignores case, and the first suffix that matches wins. Six matches are
        // needed for a true result.
        this.expRetargetMap.Clear();
        foreach (var item in vrmRole.runtimeConfigInfo.bsInfo)
        {
            for (int i = 0; i < ExpRetarget.bsNames.Length; i++)
            {
                if (item.bs_name.ToLower().EndsWith(ExpRetarget.bsNames[i].ToLower()))
                {
                    expRetargetMap.Add(item.bs_name, i);
                    break;
                }
            }

        }
        return expRetargetMap.Count > 5;
    }
    public void setStandard(bool v)
    {
        standard = v;
    }
    private void initRetargetForVroid()
    {
        expRetargetMap.Clear();
        foreach (var item in vrmRole.runtimeConfigInfo.bsInfo)
        {
            for (int i = 0; i < ExpRetarget.bsNames.Length; i++)
            {
                if (item.bs_name.ToLower().EndsWith(ExpRetarget.bsNames[i].ToLower()))
                {
                    expRetargetMap.Add(item.bs_name, i);
                    break;
                }
            }

        }
        isBsVroid = expRetargetMap.Count > 5;
        // For each matched name ending in "MTH_A" (case-sensitive here), this measures the bounds
        // height of its mesh at weight 100 and keeps the largest increase. If the height grows
        // from 0.30 to 0.32, the increase is 0.02 > 0 and Man is chosen. If no shape grows, Woman
        // is chosen.
        if (isBsVroid)
        {
            float aIncrease = 0;
            foreach (var item in vrmRole.runtimeConfigInfo.bsInfo)
            {
                if (expRetargetMap.ContainsKey(item.bs_name))
                {
                    if (item.bs_name.EndsWith("MTH_A"))
                    {
                        var beforeAABB = DriveUtils.getAABB(skins[item.idx_mesh]);
                        // The weight is left at 100 after measuring.
                        skins[item.idx_mesh].SetBlendShapeWeight(item.idx_bs_in_mesh, 100);
                        var afterAABB = DriveUtils.getAABB(skins[item.idx_mesh]);
                        if (aIncrease < afterAABB.size.y - beforeAABB.size.y)
                        {
                            aIncrease = afterAABB.size.y - beforeAABB.size.y;
                        }
                    }
                }
            }
            manOrWoman = aIncrease > 0;
            ExpRetarget.init(manOrWoman ? ExpRetarget.ExpRetargetType.Man : ExpRetarget.ExpRetargetType.Woman);
        }
    }


    void OnDestroy()
    {

        // Releases the hand IK manager.
        handIkM.Close();
    }

    /// <summary>
    /// Public, but every body-driven frame overwrites it from HttpHelper.IsIKStaging.
    /// </summary>
    public bool TwobonesIK = true;
    bool OptLimbRetargeting = true;
    /// <summary>
    /// isHandIK and isDynamicCollider are read both in InitBody and every frame.
    /// </summary>
    public bool isHandIK = true;
    public bool isDynamicCollider = true;
    void LateUpdate()
    {
        // With no tracker, or no face or extend data, the frame leaves the avatar untouched.
        PelsaNiaHandler pelsaNiaInstance = PelsaNiaHandler.GetInstance();
        if (pelsaNiaInstance == null)
        {
            return;
        }
        KsFaceInfo faceinfo = pelsaNiaInstance.CurFace;
        PelsaNiaHandler.KsExtendData ext_data = pelsaNiaInstance.CurExtendData;
        if (faceinfo == null || ext_data == null)
        {
            return;
        }
        if (drive == null)
            InitBody();
        Animator anim = this.gameObject.GetComponent<Animator>();

        if (!isMapping)
        {
            #region 标准化、骨骼驱动、身体驱动
            LipSyncHandler lsh = LipSyncHandler.GetInstance();
            // When lip-sync drives the face through FastApi, the ExpRetarget path is skipped and
            // the else branch runs instead.
            bool driveSpeeking = lsh.m_DriveEnable && lsh.m_DriveType == LipSyncHandler.DriveType.FastApi;
            bool isTabIndex0 = AppMain.SceneData.data.cache.tabIndex == 0;
            if ((standard || isTabIndex0) && isBsVroid && !driveSpeeking)//VROID
            {
                // The solver is fed raw expressions and emotion values before calc produces
                // ExpRetarget.bs.exps.
                ExpRetarget.setExp(ref faceinfo.expressions);
                emotion.update(faceinfo.emotions);
                ExpRetarget.setEmotion(emotion.get(EmotionType.happy),
                    emotion.get(EmotionType.sad),
                    emotion.get(EmotionType.surprise),
                    emotion.get(EmotionType.angry));
                ExpRetarget.calc(manOrWoman ? ExpRetarget.ExpRetargetType.Man : ExpRetarget.ExpRetargetType.Woman);
                // Mapped weights are applied first. Matched shapes without "eye", "EYE", "brw" or
                // "BRW" in their names are then overwritten with solver values times 100. The
                // checks are case-sensitive, so a name containing "Eye" is not excluded.
                if (isTabIndex0 && hasMapped)//指定角色
                {
                    UpdateRoleBS(vrmRole.runtimeConfigInfo, faceinfo, ext_data);
                    foreach (var item in vrmRole.runtimeConfigInfo.bsInfo)
                    {
                        if (expRetargetMap.ContainsKey(item.bs_name) && !item.bs_name.Contains("eye")
                            && !item.bs_name.Contains("EYE") && !item.bs_name.Contains("brw")
                            && !item.bs_name.Contains("BRW"))
                        {
                            skins[item.idx_mesh].SetBlendShapeWeight(item.idx_bs_in_mesh, ExpRetarget.bs.exps[expRetargetMap[item.bs_name]] * 100);
                        }
                    }
                }
                else//平板
                {
                    // Every matched shape takes its solver value, scaled from 0–1 to a 0–100
                    // weight.
                    foreach (var item in vrmRole.runtimeConfigInfo.bsInfo)
                    {
                        if (expRetargetMap.ContainsKey(item.bs_name))
                        {
                            skins[item.idx_mesh].SetBlendShapeWeight(item.idx_bs_in_mesh, ExpRetarget.bs.exps[expRetargetMap[item.bs_name]] * 100);
                        }
                    }
                }
            }
            else//标准+指定角色
            {
                // Uses the mapping tables when any exist, otherwise the VRM preset fallback.
                if (hasMapped)
                {
                    UpdateRoleBS(vrmRole.runtimeConfigInfo, faceinfo, ext_data);
                }
                else
                {
                    SetBackBSValue(faceinfo);
                }
            }
            if (!hasEyeBs)
            {
                // The factor is 0.5 × (20 − 0) = 10 degrees per unit. With expressions[10] = 0.6
                // and expressions[16] = 0.2, the horizontal angle is 4 degrees. Reading indices
                // 10–17 assumes at least 18 expressions.
                float minDegree = 20;
                float maxDegree = 0;
                if (drive.human2skeleton.TryGetValue("LeftEye", out Transform l))
                {
                    float hor = (faceinfo.expressions[10] - faceinfo.expressions[16]) * 0.5f * (minDegree - maxDegree);
                    float ver = (faceinfo.expressions[12] - faceinfo.expressions[14]) * 0.5f * (minDegree - maxDegree);
                    Vector3 v = new Vector3(hor, ver, 0);
                    l.localEulerAngles = v;
                }

                if (drive.human2skeleton.TryGetValue("RightEye", out Transform r))
                {
                    float hor = (faceinfo.expressions[11] - faceinfo.expressions[17]) * 0.5f * (minDegree - maxDegree);
                    float ver = (faceinfo.expressions[15] - faceinfo.expressions[13]) * 0.5f * (minDegree - maxDegree);
                    Vector3 v = new Vector3(hor, ver, 0);
                    r.localEulerAngles = v;
                }
            }
            #endregion

            // Runs every frame, before any body step.
            drive.Drive_Main();
            if (pelsaNiaInstance.UseBody && pelsaNiaInstance.DriveBody)
            {
                // SaveHandPose and LoadHandPose bracket the limb solve and collider update.
                drive.SaveHandPose();
                TwobonesIK = HttpHelper.IsIKStaging();
                // Exactly one of the two limb solvers runs in each frame.
                OptLimbRetargeting = !TwobonesIK;
                if (TwobonesIK && pelsaNiaInstance.UseBody)
                {
                    drive.TowbonesIK(this.gameObject.transform, true);
                }
                //优化↑算法
                if (OptLimbRetargeting && pelsaNiaInstance.UseBody)
                {
                    drive.LimbOptRetarget();
                }
                if (isDynamicCollider)
                    dcm.LateUpdate();
                drive.LoadHandPose();
                
                
                if (isHandIK)
                {
                    drive.getHandrot();
                    // Hand IK takes the rotations computed by getHandrot together with the tracked
                    // hand ids.
                    handIkM.Update(drive.leftrothand, drive.leftrot_root, pelsaNiaInstance.CurLeftHand.id, true);
                    handIkM.Update(drive.rightrothand, drive.rightrot_root, pelsaNiaInstance.CurRightHand.id, false);
                }
            }
        }
        else
        {
            // In mapping mode, nothing moves unless isMappingMode is false and a temporary config
            // exists.
            if (!isMappingMode && tempRuntimeConfig!=null)
            {
                this.UpdateRoleBS(tempRuntimeConfig, faceinfo, ext_data);
            }
        }
    }

    private void UpdateRoleBS(AppMain.RuntimeConfig runtimeConfig, KsFaceInfo cur_info, PelsaNiaHandler.KsExtendData extend)
    {
        var bsinfo = runtimeConfig.bsInfo;
        // Holds one candidate list per bsInfo entry. Every mapper that targets an entry appends to
        // its list, and the final weight is the maximum.
        var bss = new List<float>[bsinfo.Count];
        // Raw expressions use mapper indices 0 to Length−1.
        for (int i = 0; i < cur_info.expressions.Length; i++)
        {
            //遍历所有表情映射
            CalBSValue(runtimeConfig, i, cur_info.expressions[i], bsinfo, ref bss);
        }
        //扩展表情
        for (int i = 0; i < runtimeConfig.expExpandList.Count; i++)
        {
            var expExpand = runtimeConfig.expExpandList[i];
            float value = this.CalValue(cur_info, extend, expExpand);
            // Expansion mappers start at index 53.
            int mapperIndex = 53 + i;
            CalBSValue(runtimeConfig, mapperIndex, value, bsinfo, ref bss);
        }

        //找到最大
        var weights = bss.Select(f => f == null ? 0 : f.Max()).ToArray();
        for (int i = 0; i < bsinfo.Count; i++)
        {
            skins[bsinfo[i].idx_mesh].SetBlendShapeWeight(bsinfo[i].idx_bs_in_mesh, weights[i] * 100);
        }
    }

    /// <summary>
    /// 回退到尚未做映射的情况
    /// </summary>
    /// <param name="cur_info"></param>
    private void SetBackBSValue(KsFaceInfo cur_info)
    {
        var bsinfo = this.vrmRole.runtimeConfigInfo.bsInfo;
        // Lazily fills bs and mergeBs on first use.
        if (bs.Count == 0 && mergeBs == null)
        {
            this.Init();
        }
        //清空
        foreach (var item in bsinfo)
        {
            this.skins[item.idx_mesh].SetBlendShapeWeight(item.idx_bs_in_mesh, 0);
        }

        List<KeyValuePair<VRM.BlendShapeKey, float>> kv = new List<KeyValuePair<VRM.BlendShapeKey, float>>();
        // Each preset uses the raw tracker value unless the role has mappings at fixed list
        // positions. Those positions are Blink_R 9, Blink_L 8, A 24, U 37, and averaged pairs for
        // Look. Keys without these presets stay out of kv. This lookup indexes bsMapper by list
        // position, while CalBSValue finds a mapper by its index field.
        if (this.bs.Count > 0)
        {
            for (int k = 0; k < this.bs.Count; k++)
            {
                if (bs[k].Preset == VRM.BlendShapePreset.Blink_R)
                {
                    if (vrmRole == null || vrmRole.runtimeConfigInfo == null || vrmRole.runtimeConfigInfo.bsMapper.Count == 0 || vrmRole.runtimeConfigInfo.bsMapper[9].mapMetas.Count == 0)
                        kv.Add(new KeyValuePair<VRM.BlendShapeKey, float>(bs[k], cur_info.expressions[9]));
                }
                else if (bs[k].Preset == VRM.BlendShapePreset.Blink_L)
                {
                    if (vrmRole == null || vrmRole.runtimeConfigInfo == null || vrmRole.runtimeConfigInfo.bsMapper.Count == 0 || vrmRole.runtimeConfigInfo.bsMapper[8].mapMetas.Count == 0)
                        kv.Add(new KeyValuePair<VRM.BlendShapeKey, float>(bs[k], cur_info.expressions[8]));
                }
                else if (bs[k].Preset == VRM.BlendShapePreset.A)
                {
                    if (vrmRole == null || vrmRole.runtimeConfigInfo == null || vrmRole.runtimeConfigInfo.bsMapper.Count == 0 || vrmRole.runtimeConfigInfo.bsMapper[24].mapMetas.Count == 0)
                        kv.Add(new KeyValuePair<VRM.BlendShapeKey, float>(bs[k], cur_info.expressions[24]));
                }
                else if (bs[k].Preset == VRM.BlendShapePreset.U)
                {
                    if (vrmRole == null || vrmRole.runtimeConfigInfo == null || vrmRole.runtimeConfigInfo.bsMapper.Count == 0 || vrmRole.runtimeConfigInfo.bsMapper[37].mapMetas.Count == 0)
                        kv.Add(new KeyValuePair<VRM.BlendShapeKey, float>(bs[k], cur_info.expressions[37]));
                }
                else if (bs[k].Preset == VRM.BlendShapePreset.LookUp)
                {
                    if (vrmRole == null || vrmRole.runtimeConfigInfo == null || vrmRole.runtimeConfigInfo.bsMapper.Count == 0 || vrmRole.runtimeConfigInfo.bsMapper[16].mapMetas.Count == 0 || vrmRole.runtimeConfigInfo.bsMapper[17].mapMetas.Count == 0)
                        kv.Add(new KeyValuePair<VRM.BlendShapeKey, float>(bs[k], (cur_info.expressions[16] + cur_info.expressions[17]) * 0.5f));
                }
                else if (bs[k].Preset == VRM.BlendShapePreset.LookDown)
                {
                    if (vrmRole == null || vrmRole.runtimeConfigInfo == null || vrmRole.runtimeConfigInfo.bsMapper.Count == 0 || vrmRole.runtimeConfigInfo.bsMapper[10].mapMetas.Count == 0 || vrmRole.runtimeConfigInfo.bsMapper[11].mapMetas.Count == 0)
                        kv.Add(new KeyValuePair<VRM.BlendShapeKey, float>(bs[k], (cur_info.expressions[10] + cur_info.expressions[11]) * 0.5f));
                }
                else if (bs[k].Preset == VRM.BlendShapePreset.LookLeft)
                {
                    if (vrmRole == null || vrmRole.runtimeConfigInfo == null || vrmRole.runtimeConfigInfo.bsMapper.Count == 0 || vrmRole.runtimeConfigInfo.bsMapper[14].mapMetas.Count == 0 || vrmRole.runtimeConfigInfo.bsMapper[13].mapMetas.Count == 0)
                        kv.Add(new KeyValuePair<VRM.BlendShapeKey, float>(bs[k], (cur_info.expressions[14] + cur_info.expressions[13]) * 0.5f));
                }
                else if (bs[k].Preset == VRM.BlendShapePreset.LookRight)
                {
                    if (vrmRole == null || vrmRole.runtimeConfigInfo == null || vrmRole.runtimeConfigInfo.bsMapper.Count == 0 || vrmRole.runtimeConfigInfo.bsMapper[15].mapMetas.Count == 0 || vrmRole.runtimeConfigInfo.bsMapper[12].mapMetas.Count == 0)
                        kv.Add(new KeyValuePair<VRM.BlendShapeKey, float>(bs[k], (cur_info.expressions[15] + cur_info.expressions[12]) * 0.5f));
                }
            }
            // Applies all collected preset values in one call.
            mergeBs.SetValues(kv);
        }
    }

    /// <summary>
    /// Fills the placeholders in cal with the chosen values and evaluates the result with
    /// DataTable.Compute. Type 0 reads expressions; any other type reads extend_exps.
    /// </summary>
    private float CalValue(KsFaceInfo info, PelsaNiaHandler.KsExtendData extend, AppMain.ExpExpansion expExpand)
    {
        //扩展表情
        System.Data.DataTable dataTable = new System.Data.DataTable();
        string expression = "";
        if (expExpand.expIndex.Count > 0)
        {
            object[] objs = new object[expExpand.expIndex.Count];
            for (int i = 0; i < expExpand.expIndex.Count; i++)
            {
                objs[i] = expExpand.type == 0 ? info.expressions[expExpand.expIndex[i]] : extend.extend_exps[expExpand.expIndex[i]];
            }
            // For example, cal "{0}-{1}" with 0.8 and 0.3 becomes "0.8-0.3", which evaluates to
            // 0.5.
            expression = string.Format(expExpand.cal, objs);
        }
        //计算表达式
        if (float.TryParse(dataTable.Compute(expression, "false").ToString(), out float value))
        {
            // Results at or below 0.05, and unparsable results, become 0.
            if (value > 0.05f)
            {
                return value;
            }
            else
            {
                return 0;
            }
        }
        return 0;
    }

    /// <summary>
    /// 根据rumtime下面的值具体计算
    /// </summary>
    /// <param name="value"></param>
    /// <param name="mapMeta"></param>
    /// <returns></returns>
    private float CalValue(float value, AppMain.BSMapMeta mapMeta)
    {
        float min = mapMeta.min / 100.0f;
        float max = mapMeta.max / 100.0f;

        if (min > max)
        {
            return (min - max) * (1 - value) + max;
        }
        else
        {
            return (max - min) * value + min;
        }
    }

    private void CalBSValue(AppMain.RuntimeConfig runtimeConfig, int mapperIndex, float value,List<AppMain.BsQudongElement> bsInfos,ref List<float>[] bss)
    {
        // Finds the mapper by its index field. A mapper that is missing or has no metas adds
        // nothing.
        var bsMapper = runtimeConfig.bsMapper.Find(f => f.index == mapperIndex);
        if (bsMapper == null || bsMapper.mapMetas.Count == 0 ) return;
        for (int j = 0; j < bsMapper.mapMetas.Count; j++)
        {
            var mapMeta = bsMapper.mapMetas[j];
            int i = mapMeta.index;
            var v = this.CalValue(value, mapMeta);
            // The value is clamped to the target shape's min_v and max_v before being added to
            // that shape's list.
            v = Mathf.Clamp(v, bsInfos[i].min_v, bsInfos[i].max_v);
            if (bss[i] == null)
            {
                bss[i] = new List<float>() { v };
            }
            else
            {
                bss[i].Add(v);
            }
        }
    }

    Coroutine playCortinue;
    /// <summary>
    /// Sets only the shape at position index to max_v × 100 and all others to 0. A negative index
    /// clears every shape. This overload does not stop a running preview.
    /// </summary>
    public void PlayExpBlendShape(int index)
    {
        if (skins == null)
        {
            InitBody();
        }
        var bsInfos = this.vrmRole.runtimeConfigInfo.bsInfo;
        var bss = new float[bsInfos.Count];
        if (index >= 0)
        {
            bss[index] = bsInfos[index].max_v;
        }

        for (int i = 0; i < bsInfos.Count; i++)
        {
            this.skins[bsInfos[i].idx_mesh].SetBlendShapeWeight(bsInfos[i].idx_bs_in_mesh, 100 * bss[i]);
        }
    }

    public void PlayExpBlendShape(AppMain.BSMapperList bsMapper)
    {
        if (skins == null)
        {
            InitBody();
        }
        // Stops the running preview, so only one animation writes the weights at a time.
        if (playCortinue != null)
        {
            StopCoroutine(playCortinue);
        }
        var bsInfos = this.vrmRole.runtimeConfigInfo.bsInfo;
        var bss1 = new float[bsInfos.Count];
        var bss2 = new float[bsInfos.Count];
        bool _isSame = true;
        for (int i = 0; i < bsInfos.Count; i++)
        {
            bss1[i] = this.skins[bsInfos[i].idx_mesh].GetBlendShapeWeight(bsInfos[i].idx_bs_in_mesh);
            // Matches the list position against the meta's index. max is already on the 0–100
            // weight scale.
            int j = bsMapper.mapMetas.FindIndex(f => f.index == i);
            bss2[i] = j == -1 ? 0 : bsMapper.mapMetas[j].max;
            if (bss1[i] != bss2[i])
            {
                _isSame = false;
            }
        }
        //归零
        if (_isSame == true)
        {
            for (int i = 0; i < bsInfos.Count; i++)
            {
                bss1[i] = 0;
            }
        }

        playCortinue = StartCoroutine(this.PlayBS(bss1, bss2));
    }

    public void PlayExpBlendShape(AppMain.BsQudongElement bsEle)
    {
        if (skins == null)
        {
            InitBody();
        }
        if (playCortinue != null)
        {
            StopCoroutine(playCortinue);
        }
        var bsInfos = this.vrmRole.runtimeConfigInfo.bsInfo;
        var bss1 = new float[bsInfos.Count];
        var bss2 = new float[bsInfos.Count];
        bool _isSame = true;
        for (int i = 0; i < bsInfos.Count; i++)
        {
            bss1[i] = this.skins[bsInfos[i].idx_mesh].GetBlendShapeWeight(bsInfos[i].idx_bs_in_mesh);
            // The shape whose index field matches becomes the target, scaled to a 0–100 weight.
            bss2[i] = bsInfos[i].index == bsEle.index ? bsEle.max_v * 100 : 0;
            if (bss1[i] != bss2[i])
            {
                _isSame = false;
            }
        }
        //归零
        if (_isSame == true)
        {
            for (int i = 0; i < bsInfos.Count; i++)
            {
                bss1[i] = 0;
            }
        }

        playCortinue = StartCoroutine(this.PlayBS(bss1, bss2));
    }

    public void PlayExpBlendShape(AppMain.BSMapMeta mapMeta)
    {
        if (skins == null)
        {
            InitBody();
        }
        if (playCortinue != null)
        {
            StopCoroutine(playCortinue);
        }
        var bsInfos = this.vrmRole.runtimeConfigInfo.bsInfo;
        var bss1 = new float[bsInfos.Count];
        var bss2 = new float[bsInfos.Count];
        bool _isSame = true;
        for (int i = 0; i < bsInfos.Count; i++)
        {
            bss1[i] = this.skins[bsInfos[i].idx_mesh].GetBlendShapeWeight(bsInfos[i].idx_bs_in_mesh);
            // Compares the index field rather than the list position. The target is the raw max.
            bss2[i] = bsInfos[i].index == mapMeta.index ? mapMeta.max : 0;
            if (bss1[i] != bss2[i])
            {
                _isSame = false;
            }
        }
        //归零
        if (_isSame == true)
        {
            for (int i = 0; i < bsInfos.Count; i++)
            {
                bss1[i] = 0;
            }
        }

        playCortinue = StartCoroutine(this.PlayBS(bss1, bss2));
    }


    private System.Collections.IEnumerator PlayBS(float[] bss1, float[] bss2)
    {
        // Lerps all shapes over about 0.1 seconds. On the last pass times/timer can exceed 1, and
        // Mathf.Lerp clamps it so the final weights equal bss2.
        float timer = 0.1f;
        float times = 0;
        var bsInfos = this.vrmRole.runtimeConfigInfo.bsInfo;

        while (times <= timer)
        {
            times += Time.deltaTime;
            for (int i = 0; i < bsInfos.Count; i++)
            {
                var v = Mathf.Lerp(bss1[i], bss2[i], times / timer);
                this.skins[bsInfos[i].idx_mesh].SetBlendShapeWeight(bsInfos[i].idx_bs_in_mesh, v);
            }
            yield return null;
        }
    }

    /// <summary>
    /// Target role height used by scaleVRM.
    /// </summary>
    const float scaleOffset = 1.4f;
    const float heightOffset = 1.7f;
    public float GetRoleHeight()
    {
        if (drive == null)
        {
            InitBody();
        }
        // Builds the drive on first use before reading its tall value.
        return drive.tall;
    }

    public bool SkeletonValid(out string str)
    {
        if (drive == null)
        {
            InitBody();
            
        }

        List<string> missingList=new List<string>();
        str = "";
        // Collects which of Head, LeftHand and RightHand are present as keys, in dictionary order.
        // If Head and LeftHand are mapped, str becomes "Head,LeftHand" and the result is true.
        foreach (var item in drive.human2skeleton)
        {
            if (item.Key == AppMain.ModelEffectType.Head.ToString())
            {
                missingList.Add(AppMain.ModelEffectType.Head.ToString());
            }
            if (item.Key == AppMain.ModelEffectType.LeftHand.ToString())
            {
                missingList.Add(AppMain.ModelEffectType.LeftHand.ToString());
            }
            if (item.Key == AppMain.ModelEffectType.RightHand.ToString())
            {
                missingList.Add(AppMain.ModelEffectType.RightHand.ToString());
            }
        }

        if (missingList.Count > 0)
        {
            str = string.Join(",", missingList);
        }

        return !string.IsNullOrEmpty(str);
    }

    public void PlayEffect(AppMain.ModelEffect effect, bool isPlay)
    {
        // Does nothing until the drive exists. It does not build the drive itself.
        if (drive != null)
        {
            StartCoroutine(PlayEffectCorotinue(effect, isPlay));
        }
    }

    System.Collections.IEnumerator PlayEffectCorotinue(AppMain.ModelEffect effect, bool isPlay)
    {
        float t = 0;
        while (t < 1)
        {
            // Scales the bone named by the effect type between 1 and 2 over about a third of a
            // second. The loop exits once t reaches 1 without a final set, so the last size falls
            // just short of the end value.
            var size = isPlay ? Mathf.Lerp(1, 2, t) : Mathf.Lerp(2, 1, t);
            drive.localScale(effect.modelEffectType.ToString(), Vector3.one * size);
            yield return new WaitForFixedUpdate();
            t += Time.deltaTime * 3;
        }
    }
}
