/*
 * Reads every blend shape weight from a character's child skinned meshes into one flat array each
 * frame, and combines face tracking data with those weights into a FaceProto for sending. init
 * must run first: it records the role, gathers animators and renderers (plus eye anchor handlers
 * for WELTERIA or Custom roles), and sizes the weight array. Update then refreshes the array every
 * frame, and GetFaceSendData reads it, adding head rotation and role-specific eye data. For Live2D
 * roles, or before init, GetFaceSendData falls back to a plain conversion of the tracking data.
 */
using MultPlayer;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using PelsaNia;


public class MultPlayerDriverDataSender : MonoBehaviour
{
    //使用这个插件的角色的类型
    public AppMain.RoleType curRoleType;

    public bool udpEditorDebug = true;

    private int listenPort = 2002;
    private string listenIP = "127.0.0.1";

    private UdpClient udpClient;
    private IPEndPoint IpEndPoint;

    public Animator[] curAnimator;
    public SkinnedMeshRenderer[] curSmr;

    public List<SkinnedMeshRenderer> curBsSmr = new List<SkinnedMeshRenderer>();

    public VirtualArchorHandler[] curVAH;

    /// <summary>
    /// Flat weights for every renderer in curBsSmr, ordered by list position and then by shape
    /// index. The array stays null until init runs, and Update and GetFaceSendData both test for
    /// null to tell whether setup has happened.
    /// </summary>
    public float[] curBSWeight;

    void OnEnable()
    {
    }
    private void OnDisable()
    {
    }

    /// <summary>
    /// Must run before Update or GetFaceSendData can produce weights; until then curBSWeight is
    /// null. Eye handlers are gathered only for WELTERIA and Custom roles.
    /// </summary>
    public void init(AppMain.RoleType roleType = AppMain.RoleType.Null,bool udpDebug = false)
    {
        udpEditorDebug = udpDebug;
        // Cleared so that a repeated init does not add renderers twice and push the list out of
        // line with the weight array.
        curBsSmr.Clear();
        curRoleType = roleType;
        curAnimator = GetComponentsInChildren<Animator>();
        curSmr = GetComponentsInChildren<SkinnedMeshRenderer>();
        if (curRoleType == AppMain.RoleType.WELTERIA || curRoleType == AppMain.RoleType.Custom)
        {
            curVAH = GetComponentsInChildren<VirtualArchorHandler>();
        }

        // Only renderers with blend shapes are kept, so the array length is the sum of their shape
        // counts. For example, renderers with 52, 0 and 10 shapes give a 62-slot array: slots 0–51
        // come from the first renderer and slots 52–61 from the third.
        int bsNumber = 0;
        for (int i = 0; i < curSmr.Length; i++)
        {
            Mesh mesh = curSmr[i].sharedMesh;
            if (mesh.blendShapeCount > 0)
            {
                bsNumber += mesh.blendShapeCount;
                curBsSmr.Add(curSmr[i]);
            }
        }
        curBSWeight = new float[bsNumber];
    }

    void Update()
    {
        try
        {
            if (curBSWeight != null)
            {
                // cnt walks the renderers in the same order init used, so each slot always holds
                // the same renderer's same shape.
                int cnt = 0;
                foreach (var data in curBsSmr)
                {
                    int bsCnt = data.sharedMesh.blendShapeCount;
                    for (int i = 0; i < bsCnt; ++i)
                    {
                        curBSWeight[cnt] = data.GetBlendShapeWeight(i);
                        cnt++;
                    }
                }
            }
        }
        catch (System.Exception e)
        {
            // Any exception, such as a mesh gaining shapes after init and pushing cnt past the end
            // of the array, is only printed; slots not yet reached keep last frame's values.
            print(e);
        }
    }
    void LateUpdate()
    {
    }

    public FaceProto GetFaceSendData(ref KsFaceInfo ksFaceInfo)
    {
        // Before init, or for Live2D roles, the blend shape path is skipped and the tracking data
        // is converted directly.
        if (curBSWeight != null && curRoleType != AppMain.RoleType.Live2D)
        {
            FaceProto faceProto = null;
            // A null ksFaceInfo makes this path return null.
            if (ksFaceInfo != null)
            {
                faceProto = new FaceProto
                {
                    TrackId = ksFaceInfo.track_id,
                    Pitch = ksFaceInfo.pitch,
                    Yaw = ksFaceInfo.yaw,
                    Roll = ksFaceInfo.roll
                };
                // Adds the weights as they stand after this frame's Update.
                faceProto.Expressions.Add(curBSWeight);
                // Head rotation goes in as quaternion components in x, y, z, w order, four entries
                // in all.
                faceProto.HeadRot.Add(ksFaceInfo.head_rot.x);
                faceProto.HeadRot.Add(ksFaceInfo.head_rot.y);
                faceProto.HeadRot.Add(ksFaceInfo.head_rot.z);
                faceProto.HeadRot.Add(ksFaceInfo.head_rot.w);

                if (curRoleType == AppMain.RoleType.WELTERIA || curRoleType == AppMain.RoleType.Custom)
                {
                    try
                    {
                        // Uses the last handler whose lian_mat is set. If none is set, or there is
                        // only one handler, index 0 is used. Any failure only logs and leaves
                        // PsdWelteriaEyeData empty.
                        int curvahidx = 0;
                        if(curVAH.Length>1)
                        {
                            for(int i = 0; i<curVAH.Length; i++)
                            {
                                if(curVAH[i].lian_mat!=null)
                                {
                                    curvahidx = i;
                                }
                            }
                        }
                        if (curVAH[curvahidx] != null)
                            faceProto.PsdWelteriaEyeData.Add(curVAH[curvahidx].syncCloudEyeData);
                    }
                    catch (System.Exception)
                    {
                        UnityEngine.Debug.Log("psd模型获取眼球旋转错误");
                    }
                }

                if (curRoleType == AppMain.RoleType.VRM)
                {
                    try
                    {
                        // With no animators, the message is returned without any VrmEyeRot
                        // entries.
                        if(curAnimator == null)
                        {
                            return faceProto;
                        }
                        if(curAnimator.Length == 0)
                        {
                            return faceProto;
                        }
                        // If the first animator's name contains "smpl" or "SMPL" and a second
                        // animator exists, the second one supplies the eye bones; otherwise the
                        // first is used.
                        int curanidx = 0;
                        if(curAnimator[curanidx].name.Contains("smpl") || curAnimator[curanidx].name.Contains("SMPL"))
                        {
                            if (curAnimator.Length > 1)
                            {
                                curanidx = 1;
                            }
                        }
                     
                        // eulerAngles are in degrees from 0 to 360; the left eye's three values
                        // come first, then the right eye's, six in all.
                        var lefteyedata = curAnimator[curanidx].GetBoneTransform(HumanBodyBones.LeftEye).rotation.eulerAngles;
                        var righteyedata = curAnimator[curanidx].GetBoneTransform(HumanBodyBones.RightEye).rotation.eulerAngles;

                        float[] tempdata = new float[] { lefteyedata.x, lefteyedata.y, lefteyedata.z, righteyedata.x, righteyedata.y, righteyedata.z };
                        faceProto.VrmEyeRot.Add(tempdata);
                    }
                    catch (System.Exception)
                    {
                        // GetBoneTransform returns null for a missing eye bone, so such a model
                        // ends up here, and VrmEyeRot stays empty because the Add comes after both
                        // reads.
                        UnityEngine.Debug.Log("vrm模型获取眼球旋转错误");
                    }
                }
            }
            return faceProto;
        }
        else
        {
            return KsProtoTool.KsFaceInfo2FacePb(ksFaceInfo);
        }
    }
}
