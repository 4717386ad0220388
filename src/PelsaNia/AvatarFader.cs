/*
 * Smooths tracked face, body and hand rotations from frame to frame by blending each new pose from
 * the previous one at a speed kept separately for face and body. CalSpeed sets both speeds from
 * validity flags: each stays at 0.05 for the first 30 consecutive valid calls, then eases toward
 * 1, and drops back to 0.05 when data is lost. FadeInOut reads those speeds to slerp head and
 * chest at the face speed and all other bones and hands at the body speed. When body data is
 * invalid, it substitutes an idle pose whose head and chest follow the face angles. UseBody
 * reports whether use_bodyhand was true within the last 60 FadeInOut calls.
 */
using UnityEngine;
using UnityEngine.UI;
using Config;

namespace PelsaNia
{
    public class AvatarFader
    {
        /// <summary>
        /// Consecutive valid calls needed before the face speed starts rising above 0.05.
        /// </summary>
        float m_face_valid_max = 30;
        public float m_face_valid_speed = 0.1f;
        /// <summary>
        /// Counts consecutive valid face calls up to the maximum and is reset to 0 on an invalid
        /// call.
        /// </summary>
        float m_face_valid_cnt;

        float m_body_valid_max = 30;
        float m_body_valid_speed = 0.1f;
        float m_body_valid_cnt;
        /// <summary>
        /// Consecutive FadeInOut calls with use_bodyhand false, read by UseBody.
        /// </summary>
        private int m_no_use_body_cnt = 0;

        public void CalSpeed(bool face_valid, bool body_valid, bool use_bodyhand)
        {
            if (face_valid)
            {
                if (m_face_valid_cnt < m_face_valid_max)
                {
                    m_face_valid_cnt++;
                    m_face_valid_speed = 0.05f;
                }
                else
                {
                    // Each call closes 2% of the gap to 1, so from 0.05 the next value is 0.05 +
                    // 0.95 * 0.02 = 0.069; the speed approaches 1 without passing it.
                    m_face_valid_speed = Mathf.Lerp(m_face_valid_speed, 1f, 0.02f);
                }
            }
            else
            {
                // Losing the face restarts the 30-call slow blend from the beginning.
                m_face_valid_cnt = 0;
                m_face_valid_speed = 0.05f;
            }

            if (body_valid)
            {
                if (m_body_valid_cnt < m_body_valid_max)
                {
                    m_body_valid_cnt++;
                    m_body_valid_speed = 0.05f;
                }
                else
                {
                    m_body_valid_speed = Mathf.Lerp(m_body_valid_speed, 1f, 0.02f);
                }
            }
            else
            {
                m_body_valid_speed = 0.05f;
                m_body_valid_cnt = 0;
            }

        }

        /// <summary>
        /// Scans every idle-pose bone name; if none matches, rot is left unchanged, and if a name
        /// repeats, the last match wins.
        /// </summary>
        private void SetBone2IdlePose(ref Quaternion rot, string bone_name)
        {
            IdlePoseConfig idlePose = IdlePoseConfig.GetInstance();

            for (int i = 0; i < idlePose.m_PoseData.names.Count; i++)
            {
                if (bone_name == idlePose.m_PoseData.names[i])
                {
                    rot = idlePose.m_PoseQuat[i];
                }
            }
        }

        /// <summary>
        /// Fixed indices into body.rot name the bones, so rot needs at least 20 entries.
        /// </summary>
        private void SetBodyInfo2IdlePose(ref KsFaceInfo face, ref KsBodyInfo body)
        {
            SetBone2IdlePose(ref body.rot[0], "Hips");
            SetBone2IdlePose(ref body.rot[3], "Spine");
            SetBone2IdlePose(ref body.rot[6], "Chest");
            SetBone2IdlePose(ref body.rot[9], "UpperChest");

            SetBone2IdlePose(ref body.rot[13], "LeftShoulder");
            SetBone2IdlePose(ref body.rot[16], "LeftUpperArm");
            SetBone2IdlePose(ref body.rot[18], "LeftLowerArm");
            SetBone2IdlePose(ref body.rot[14], "RightShoulder");
            SetBone2IdlePose(ref body.rot[17], "RightUpperArm");
            SetBone2IdlePose(ref body.rot[19], "RightLowerArm");

            SetBone2IdlePose(ref body.rot[12], "Neck");
            SetBone2IdlePose(ref face.head_rot, "Head");
        }

        private void SetHeadChest(ref KsFaceInfo face, ref KsBodyInfo body)
        {
            float head_effect = 0.5f;
            float chest_effect = 0.7f;  //no body
            // 57.29578 converts radians to degrees; the angles are negated and only half is
            // applied to the head.
            Vector3 v_head = new Vector3(-face.pitch * 57.29578f, -face.yaw * 57.29578f, -face.roll * 57.29578f);
            face.head_rot = Quaternion.Euler(v_head * head_effect);

            // The chest takes 0.6 of pitch and yaw and 0.2 of roll, then 0.7 of that, so pitch 0.5
            // rad gives -28.65 * 0.6 * 0.7 ≈ -12.03 degrees.
            Vector3 v_chest = new Vector3(-face.pitch * 57.29578f * 0.6f, -face.yaw * 57.29578f * 0.6f, -face.roll * 57.29578f * 0.2f);
            body.rot[6] = Quaternion.Euler(v_chest * chest_effect);
        }

        public void FadeInOut(bool use_bodyhand,
            ref KsFaceInfo last_face, ref KsBodyInfo last_body, ref KsHandInfo last_left_hand, ref KsHandInfo last_right_hand,
            ref KsFaceInfo cur_face, ref KsBodyInfo cur_body, ref KsHandInfo cur_left_hand, ref KsHandInfo cur_right_hand)
        {
            //face
            cur_face.pitch = Mathf.Lerp(last_face.pitch, cur_face.pitch, m_face_valid_speed);
            cur_face.yaw = Mathf.Lerp(last_face.yaw, cur_face.yaw, m_face_valid_speed);
            cur_face.roll = Mathf.Lerp(last_face.roll, cur_face.roll, m_face_valid_speed);

            // The idle pose overwrites the body bones, then the head and chest are rebuilt from
            // the face angles that were already smoothed above.
            if (!cur_body.valid)
            {
                SetBodyInfo2IdlePose(ref cur_face, ref cur_body);
                SetHeadChest(ref cur_face, ref cur_body);
                // On the switch from valid to invalid body, the face speed restarts its slow phase
                // so the change to the idle pose blends gradually.
                if (last_body.valid)
                {
                    m_face_valid_cnt = 0;
                    m_face_valid_speed = 0.05f;
                }
            }

            if (use_bodyhand)
            {
                m_no_use_body_cnt = 0;
            }
            else
            {
                m_no_use_body_cnt++;
            }

            cur_face.head_rot = Quaternion.Slerp(last_face.head_rot, cur_face.head_rot, m_face_valid_speed);
            // The chest follows the face speed because it can be driven by the head, so the loop
            // below skips index 6 to avoid blending it twice.
            cur_body.rot[6] = Quaternion.Slerp(last_body.rot[6], cur_body.rot[6], m_face_valid_speed);

            //body
            for (int i = 0; i < cur_body.rot.Length; i++)
            {
                if (i != 6)
                {
                    cur_body.rot[i] = Quaternion.Slerp(last_body.rot[i], cur_body.rot[i], m_body_valid_speed);
                }
            }

            // Hand rotations use the body speed, so they fade along with the body.
            cur_left_hand.root_rot = Quaternion.Slerp(last_left_hand.root_rot, cur_left_hand.root_rot, m_body_valid_speed);
            cur_right_hand.root_rot = Quaternion.Slerp(last_right_hand.root_rot, cur_right_hand.root_rot, m_body_valid_speed);
            for (int i = 0; i < cur_left_hand.rot.Length; i++)
            {

                cur_left_hand.rot[i] = Quaternion.Slerp(last_left_hand.rot[i], cur_left_hand.rot[i], m_body_valid_speed);
            }
            for (int i = 0; i < cur_right_hand.rot.Length; i++)
            {

                cur_right_hand.rot[i] = Quaternion.Slerp(last_right_hand.rot[i], cur_right_hand.rot[i], m_body_valid_speed);
            }
        }

        public bool UseBody()
        {
            // Stays true until 60 consecutive calls pass without use_bodyhand.
            return m_no_use_body_cnt < 60;
        }
    }
}
