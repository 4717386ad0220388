/*
 * Poses a humanoid Unity avatar from PelsaNiaHandler tracking data each frame and can then correct
 * the arms with a two-bone IK step. LateUpdate builds m_bone_dic once, mapping humanoid bone names
 * to transforms and adding four helper transforms under the head, then calls Drive_Main every
 * frame. Drive_Main copies tracked rotations into local bone rotations through Drive_Body and,
 * only when offsetZ is true, runs TwobonesIK. TwobonesIK reads the freshly written pose, moves
 * each hand target and rewrites upper and lower arm world rotations. The last_* fields carry arm
 * rotations between frames so that each IK result is blended with the previous one.
 */
using System.Collections.Generic;
using UnityEngine;
using PelsaNia;

public class SmplDrive : MonoBehaviour
{
    /// <summary>
    /// Keyed by the avatar's humanoid humanName strings plus the four helper object names; filled
    /// only by InitBoneDic.
    /// </summary>
    public Dictionary<string, Transform> m_bone_dic = new Dictionary<string, Transform>();
    /// <summary>
    /// The negative sign both shrinks and mirrors the helper offsets, and it pushes IK targets
    /// toward negative world Z.
    /// </summary>
    private float scale = -0.24f;
    /// <summary>
    /// Replaced in InitBoneDic by the measured left upper arm to left hand distance, which scales
    /// the IK target shift.
    /// </summary>
    private float size = 1f; //upperarm到手掌的距离


    public void InitBoneDic()
    {
        // Covers all descendants, including this object; the first transform whose name equals a
        // mapped bone name wins, and humanoid entries with no such transform are left out.
        Transform[] transforms = gameObject.GetComponentsInChildren<Transform>();
        HumanBone[] humanBones = GetComponent<Animator>().avatar.humanDescription.human;

        m_bone_dic.Clear();
        foreach (HumanBone hBone in humanBones)
        {
            foreach (Transform trans in transforms)
            {
                if (trans.name == hBone.boneName)
                {
                    m_bone_dic.Add(hBone.humanName, trans);
                    break;
                }
            }
        }

        Vector3 localpos1 = new Vector3(-0.00421321f, -0.0175000429f, 0.0898f);
        Vector3 localpos2 = new Vector3(0.0759f, 0.0564999581f, 0.0648f);
        Vector3 localpos3 = new Vector3(-0.0641f, 0.0564999581f, 0.0648f);
        Vector3 localpos4 = new Vector3(0f, 0.15f, 0.06f);
        GameObject go;
        go = new GameObject("head_chin_m");
        // Head, LeftUpperArm and LeftHand must be mapped by now, otherwise the indexer throws
        // KeyNotFoundException.
        go.transform.parent = m_bone_dic["Head"];
        // Scaled by -0.24, so the z of 0.0898 becomes about -0.0216 and the point lands on the
        // opposite side of the head from the raw vector.
        go.transform.localPosition = localpos1 * scale;
        go.transform.localRotation = Quaternion.identity;
        m_bone_dic.Add(go.name, go.transform);

        go = new GameObject("head_right_m");
        go.transform.parent = m_bone_dic["Head"];
        go.transform.localPosition = localpos3 * scale;
        go.transform.localRotation = Quaternion.identity;
        m_bone_dic.Add(go.name, go.transform);

        go = new GameObject("head_left_m");
        go.transform.parent = m_bone_dic["Head"];
        go.transform.localPosition = localpos2 * scale;
        go.transform.localRotation = Quaternion.identity;
        m_bone_dic.Add(go.name, go.transform);

        go = new GameObject("head_liuhai");
        go.transform.parent = m_bone_dic["Head"];
        // Unlike the other three helper offsets, this one is not scaled.
        go.transform.localPosition = localpos4;
        go.transform.localRotation = Quaternion.identity;
        m_bone_dic.Add(go.name, go.transform);

        // Measured in world space, so it reflects the avatar's scale and pose at the moment of
        // initialization.
        size = Vector3.Distance(m_bone_dic["LeftUpperArm"].transform.position, m_bone_dic["LeftHand"].transform.position);
    }

    private void SetSmplSkeletonLocal(Quaternion quat, string bone_name)
    {
        // Names the avatar lacks, such as UpperChest on some rigs, are skipped without error.
        if (m_bone_dic.ContainsKey(bone_name))
        {
            m_bone_dic[bone_name].localRotation = quat;
        }
    }

    /// <summary>
    /// Gates the TwobonesIK step in Drive_Main.
    /// </summary>
    bool offsetZ=false;
    void Drive_Body()
    {


        PelsaNiaHandler handler = PelsaNiaHandler.GetInstance();
        if (handler == null)
        {
            return;
        }
        KsFaceInfo face_info = handler.CurFace;
        KsBodyInfo body_info = handler.CurBody;

        // Both infos are required because the head rotation comes from the face data and every
        // other rotation comes from the body data.
        if (face_info != null && body_info != null)
        {

            // Only selected entries of rot are used; each is written as a local rotation, so
            // parent and child rotations combine through the hierarchy.
            SetSmplSkeletonLocal(body_info.rot[0], "Hips");
            SetSmplSkeletonLocal(body_info.rot[3], "Spine");
            SetSmplSkeletonLocal(body_info.rot[6], "Chest");
            SetSmplSkeletonLocal(body_info.rot[9], "UpperChest");

            SetSmplSkeletonLocal(body_info.rot[13], "LeftShoulder");
            SetSmplSkeletonLocal(body_info.rot[16], "LeftUpperArm");
            SetSmplSkeletonLocal(body_info.rot[18], "LeftLowerArm");
            SetSmplSkeletonLocal(body_info.rot[14], "RightShoulder");
            SetSmplSkeletonLocal(body_info.rot[17], "RightUpperArm");
            SetSmplSkeletonLocal(body_info.rot[19], "RightLowerArm");

            SetSmplSkeletonLocal(body_info.rot[12], "Neck");
            SetSmplSkeletonLocal(face_info.head_rot, "Head");

        }
    }

    /// <summary>
    /// World rotations as they stood at the end of the previous TwobonesIK call; each Slerp starts
    /// from these.
    /// </summary>
    Quaternion last_leftRot; // upperArm
    Quaternion last_leftRot2; // lowerArm
    Quaternion last_rightRot;
    Quaternion last_rightRot2;

    float weightForDistance(float dis)
    {
        // Full weight up to 0.13, then a linear drop to 0 at about 0.221 (0.13 + 1/11); a distance
        // of 0.18 gives 1 - 0.05*11 = 0.45.
        if(dis < 0.13f)
            return 1f;
        return 1f - Mathf.Clamp01((dis - 0.13f) * 11f);
    }

    public void TwobonesIK()
    {

        Quaternion rot;

        // The distance from the head_liuhai helper to each hand decides how strongly that hand's
        // target is shifted.
        Vector3 armHingePos = m_bone_dic["head_liuhai"].position;
        Vector3 target = m_bone_dic["LeftHand"].position;
        float w1 = weightForDistance(Vector3.Distance(armHingePos, target));
        // The shift is scale*size*w along world Z; size 0.5 and w 1 move the target 0.12 toward
        // negative Z, while a hand far from the head keeps its place.
        target = target + Vector3.forward * scale * size * w1;

        Vector3 target2 = m_bone_dic["RightHand"].position;
        float w2 = weightForDistance(Vector3.Distance(armHingePos, target2));
        target2 = target2 + Vector3.forward * scale * size * w2;


        float fLength, sLength, rLength;
        Vector3 right, mid, dist;


        //旋转
        float blendFactor = 0.5f;
        float epsilon = 0.0001f;

        //left hand
        {
            // right is the upper arm joint, dist the elbow (LowerArm) and mid the hand, so fLength
            // is the upper arm length and sLength the forearm length.
            right = m_bone_dic["LeftUpperArm"].transform.position;
            mid = m_bone_dic["LeftHand"].transform.position;
            dist = m_bone_dic["LeftLowerArm"].transform.position;
            fLength = Vector3.Distance(right, dist);
            sLength = Vector3.Distance(dist, mid);
            rLength = Vector3.Distance(mid, target);


            Vector3 upVector = Vector3.up;

            // The elbow angle decides how much of the target shift survives: 1 up to 120 degrees,
            // linear down to 0 at 150 (135 gives 0.5), and 0 above 150, so a nearly straight arm
            // is left where it is.
            float rotationAngle = Vector3.Angle(right - dist, mid - dist);
            float eps = 1f;
            if (rotationAngle > 120 && rotationAngle < 150)
            {
                eps = ((150 - rotationAngle) / 30f);
            }
            else if (rotationAngle > 150)
            {
                eps = 0;
            }
            target = mid + (target - mid) * eps;

            // rLength was measured before the fade above, so this gate uses the unfaded shift.
            if (rLength > epsilon)
            {

                float centerDist = Vector3.Distance(right, target);
                Vector3 fromRightCenterDir = (target - right).normalized;
                // Targets beyond the arm's reach are pulled back onto the sphere of radius fLength
                // + sLength around the upper arm joint.
                if (centerDist > fLength + sLength)
                {
                    target = right + (fLength + sLength) * fromRightCenterDir;
                    centerDist = fLength + sLength;
                }

                // Law of cosines: a1 is the angle at the upper arm joint between the upper arm and
                // the line to the target, and h1 is how far the elbow sits off that line.
                float a1 = Mathf.Acos((fLength * fLength + centerDist * centerDist - sLength * sLength) / (2 * fLength * centerDist));
                float h1 = fLength * Mathf.Sin(a1);

                // upCross is normal to the plane of the current upper arm and the target line, and
                // upRight lies in that plane, so the new elbow keeps the current bend plane.
                Vector3 upCross = Vector3.Cross(right - dist, right - target).normalized;
                Vector3 upRight = Vector3.Cross(upCross, right - target).normalized;

                // sqrt(f^2 - h1^2) equals f*|cos a1|, which is the elbow's distance along the line
                // to the target.
                Vector3 newMiddle = right + Mathf.Sqrt(fLength * fLength - h1 * h1) * fromRightCenterDir + h1 * upRight;

                // A zero upCross means the upper arm and the target line are parallel and the bend
                // plane is undefined, so the left arm keeps its tracked pose.
                if (upCross != Vector3.zero)
                {
                    // Premultiplying applies the turn in world space, swinging the elbow from its
                    // current position to its new one.
                    rot = Quaternion.FromToRotation(dist - right, newMiddle - right);
                    m_bone_dic["LeftUpperArm"].transform.rotation = rot * m_bone_dic["LeftUpperArm"].transform.rotation;
                    // A blend factor of 0.5 keeps half of last frame's rotation, which damps
                    // jitter.
                    m_bone_dic["LeftUpperArm"].transform.rotation = Quaternion.Slerp(last_leftRot, m_bone_dic["LeftUpperArm"].transform.rotation, blendFactor);


                    // Positions are read again after the upper arm has turned, so the forearm is
                    // aimed from the moved elbow toward the target.
                    rot = Quaternion.FromToRotation(m_bone_dic["LeftHand"].transform.position - m_bone_dic["LeftLowerArm"].transform.position, target - m_bone_dic["LeftLowerArm"].transform.position);
                    m_bone_dic["LeftLowerArm"].transform.rotation = rot * m_bone_dic["LeftLowerArm"].transform.rotation;
                    m_bone_dic["LeftLowerArm"].transform.rotation = Quaternion.Slerp(last_leftRot2, m_bone_dic["LeftLowerArm"].transform.rotation, blendFactor);

                }
            }


        }

        // Stored outside the if, so the next frame blends from whatever pose this frame ended
        // with.
        last_leftRot = m_bone_dic["LeftUpperArm"].transform.rotation;
        last_leftRot2 = m_bone_dic["LeftLowerArm"].transform.rotation;


        //Right hand
        {
            right = m_bone_dic["RightUpperArm"].transform.position;
            mid = m_bone_dic["RightHand"].transform.position;
            dist = m_bone_dic["RightLowerArm"].transform.position;
            fLength = Vector3.Distance(right, dist);
            sLength = Vector3.Distance(dist, mid);
            rLength = Vector3.Distance(mid, target2);

            float rotationAngle = Vector3.Angle(right - dist, mid - dist);

            float eps = 1f;
            if (rotationAngle > 120 && rotationAngle < 150)
            {
                eps = ((150 - rotationAngle) / 30f);
            }
            else if (rotationAngle > 150)
            {
                eps = 0;
            }
            target2 = mid + (target2 - mid) * eps;

            if (rLength > epsilon)
            {

                float relativeHandDist = Vector3.Distance(right, target2);
                Vector3 relativeHandDir = (target2 - right).normalized;
                if (relativeHandDist > fLength + sLength)
                {
                    target2 = right + (fLength + sLength) * relativeHandDir;
                    relativeHandDist = fLength + sLength;
                }


                float rotationAngle2 = Mathf.Acos((fLength * fLength + relativeHandDist * relativeHandDist - sLength * sLength) / (2 * fLength * relativeHandDist));
                float dist2 = fLength * Mathf.Sin(rotationAngle2);


                // Builds in one expression the same in-plane direction that upCross and upRight
                // give on the left side.
                Vector3 vecC = Vector3.Cross(Vector3.Cross(right - dist, right - target2), right - target2).normalized;

                Vector3 mRight = right + Mathf.Sqrt(fLength * fLength - dist2 * dist2) * relativeHandDir + dist2 * vecC;

                rot = Quaternion.FromToRotation(dist - right, mRight - right);

                m_bone_dic["RightUpperArm"].transform.rotation = rot * m_bone_dic["RightUpperArm"].transform.rotation;

                m_bone_dic["RightUpperArm"].transform.rotation = Quaternion.Slerp(last_rightRot, m_bone_dic["RightUpperArm"].transform.rotation, blendFactor);

                rot = Quaternion.FromToRotation(m_bone_dic["RightHand"].transform.position - m_bone_dic["RightLowerArm"].transform.position, target2 - m_bone_dic["RightLowerArm"].transform.position);


                m_bone_dic["RightLowerArm"].transform.rotation = rot * m_bone_dic["RightLowerArm"].transform.rotation;

                m_bone_dic["RightLowerArm"].transform.rotation = Quaternion.Slerp(last_rightRot2, m_bone_dic["RightLowerArm"].transform.rotation, blendFactor);



            }
        }

        // Right rotations are stored every frame too, even when no correction ran.
        last_rightRot = m_bone_dic["RightUpperArm"].transform.rotation;
        last_rightRot2 = m_bone_dic["RightLowerArm"].transform.rotation;



    }

    /// <summary>
    /// Body rotations are written before IK, so the correction starts from the current frame's
    /// tracked pose.
    /// </summary>
    public void Drive_Main()
    {
        PelsaNiaHandler handler = PelsaNiaHandler.GetInstance();
        if (handler == null)
        {
            return;
        }
        if (handler.DriveBody)
        {
            Drive_Body();
            if(offsetZ)
            {
                TwobonesIK();
            }
        }
    }

    // Update is called once per frame
    void LateUpdate()
    {
        // An empty dictionary triggers setup, so InitBoneDic runs on the first frame.
        if (m_bone_dic.Count == 0)
        {
            InitBoneDic();
        }
        // LateUpdate runs after Unity's animation update, so these rotations override any Animator
        // pose for this frame.
        Drive_Main();
    }
}
