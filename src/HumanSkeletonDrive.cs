using System.Collections.Generic;
using PelsaNia;
using UnityEngine;

/// <summary>
/// Poses a humanoid model from the face capture's body (SMPL joint rotations) and head, as SmplDrive does for the
/// SMPL rig, but retargeted: each bone keeps its own rest rotation and takes the tracked rotation on top of it.
/// human2skeleton maps the Unity human bone names (without spaces, e.g. "LeftUpperArm", "LeftThumbProximal") to
/// the model's bones. Also: the arms' A pose, a two-bone pass that keeps hands in front of the face, an elbow
/// limit, and the hand pose handed to HandIKMan.
/// </summary>
public class HumanSkeletonDrive
{
    /// <summary>SMPL joint index to human bone, as SmplDrive pairs them.</summary>
    static readonly KeyValuePair<int, string>[] BODY = new KeyValuePair<int, string>[] {
        new KeyValuePair<int, string>(0, "Hips"), new KeyValuePair<int, string>(3, "Spine"),
        new KeyValuePair<int, string>(6, "Chest"), new KeyValuePair<int, string>(9, "UpperChest"),
        new KeyValuePair<int, string>(13, "LeftShoulder"), new KeyValuePair<int, string>(16, "LeftUpperArm"),
        new KeyValuePair<int, string>(18, "LeftLowerArm"), new KeyValuePair<int, string>(14, "RightShoulder"),
        new KeyValuePair<int, string>(17, "RightUpperArm"), new KeyValuePair<int, string>(19, "RightLowerArm"),
        new KeyValuePair<int, string>(12, "Neck"),
    };

    /// <summary>
    /// The finger bones of one hand in KsHandInfo's order: thumb, index, middle, ring, little; proximal,
    /// intermediate, distal each. Prefix "Left" or "Right".
    /// </summary>
    public static string[] FingerNames(bool isLeft)
    {
        string[] fingers = { "Thumb", "Index", "Middle", "Ring", "Little" };
        string[] joints = { "Proximal", "Intermediate", "Distal" };
        string[] names = new string[fingers.Length * joints.Length];
        for (int f = 0; f < fingers.Length; f++)
            for (int j = 0; j < joints.Length; j++)
                names[f * joints.Length + j] = (isLeft ? "Left" : "Right") + fingers[f] + joints[j];
        return names;
    }

    const float A_POSE_ANGLE = 35f;
    const float ELBOW_MIN_ANGLE = 30f;

    public Dictionary<string, Transform> human2skeleton = new Dictionary<string, Transform>();
    public string go_model_name;
    public float tall;
    public Quaternion[] leftrothand = Identities(KsHandInfo.JOINT_COUNT);
    public Quaternion[] rightrothand = Identities(KsHandInfo.JOINT_COUNT);
    public Quaternion leftrot_root = Quaternion.identity;
    public Quaternion rightrot_root = Quaternion.identity;

    readonly Avatar m_avatar;
    readonly GameObject m_go;
    readonly Transform[] m_trans;
    readonly Transform m_root;
    readonly Dictionary<string, Quaternion> m_rest = new Dictionary<string, Quaternion>();
    readonly Dictionary<Transform, Quaternion> m_hand_pose = new Dictionary<Transform, Quaternion>();
    readonly List<KeyValuePair<int, string>> m_retarget = new List<KeyValuePair<int, string>>();
    Transform[] m_smpl_joints;
    Quaternion m_last_left_upper, m_last_left_lower, m_last_right_upper, m_last_right_lower;
    bool m_has_last;

    static Quaternion[] Identities(int n)
    {
        Quaternion[] r = new Quaternion[n];
        for (int i = 0; i < n; i++) r[i] = Quaternion.identity;
        return r;
    }

    public HumanSkeletonDrive(Avatar avatar, GameObject go, Transform[] trans, Transform root, string name)
    {
        m_avatar = avatar;
        m_go = go;
        m_trans = trans;
        m_root = root;
        go_model_name = name;
        HashSet<string> fingers = new HashSet<string>(FingerNames(true));
        fingers.UnionWith(FingerNames(false));
        MapBones(n => !fingers.Contains(n));

        // Height from the lowest to the highest bone.
        float min = float.MaxValue, max = float.MinValue;
        foreach (Transform t in human2skeleton.Values)
        {
            min = Mathf.Min(min, t.position.y);
            max = Mathf.Max(max, t.position.y);
        }
        tall = human2skeleton.Count > 0 ? max - min : 0f;
    }

    void MapBones(System.Predicate<string> take)
    {
        foreach (HumanBone bone in m_avatar.humanDescription.human)
        {
            string human = (bone.humanName ?? "").Replace(" ", "");
            if (!take(human) || human2skeleton.ContainsKey(human)) continue;
            foreach (Transform t in m_trans)
            {
                if (t.name == bone.boneName)
                {
                    human2skeleton.Add(human, t);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Adds the SMPL skeleton the capture drives: an object "smpl" under parent with the 24 joints as children,
    /// which Drive_Main keeps at the tracked rotations.
    /// </summary>
    public void addSMPL(Transform parent)
    {
        GameObject smpl = new GameObject("smpl");
        smpl.transform.SetParent(parent, false);
        m_smpl_joints = new Transform[KsBodyInfo.JOINT_COUNT];
        for (int i = 0; i < m_smpl_joints.Length; i++)
        {
            m_smpl_joints[i] = new GameObject("smpl_joint_" + i).transform;
            m_smpl_joints[i].SetParent(smpl.transform, false);
        }
    }

    /// <summary>
    /// Takes the model's current pose as the rest pose and pairs the SMPL joints with the bones the model has.
    /// </summary>
    public void InitRetargeting()
    {
        m_rest.Clear();
        foreach (KeyValuePair<string, Transform> kv in human2skeleton)
        {
            m_rest[kv.Key] = kv.Value.localRotation;
        }
        m_retarget.Clear();
        foreach (KeyValuePair<int, string> pair in BODY)
        {
            if (human2skeleton.ContainsKey(pair.Value)) m_retarget.Add(pair);
        }
    }

    public void addFingerbones()
    {
        HashSet<string> fingers = new HashSet<string>(FingerNames(true));
        fingers.UnionWith(FingerNames(false));
        MapBones(n => fingers.Contains(n));
        foreach (string name in fingers)
        {
            if (human2skeleton.TryGetValue(name, out Transform t) && !m_rest.ContainsKey(name)) m_rest[name] = t.localRotation;
        }
    }

    /// <summary>
    /// Each paired bone takes its rest rotation turned by the tracked joint rotation; the head follows the face.
    /// Nothing moves while body drive is off or before the first captured frame.
    /// </summary>
    public void Drive_Main()
    {
        PelsaNiaHandler handler = PelsaNiaHandler.GetInstance();
        if (handler == null || handler.CurBody == null || handler.CurFace == null || !handler.DriveBody)
        {
            return;
        }
        KsBodyInfo body = handler.CurBody;
        foreach (KeyValuePair<int, string> pair in m_retarget)
        {
            human2skeleton[pair.Value].localRotation = m_rest[pair.Value] * body.rot[pair.Key];
        }
        if (m_smpl_joints != null)
        {
            for (int i = 0; i < m_smpl_joints.Length; i++) m_smpl_joints[i].localRotation = body.rot[i];
        }
        if (human2skeleton.TryGetValue("Head", out Transform head) && m_rest.ContainsKey("Head"))
        {
            head.localRotation = m_rest["Head"] * handler.CurFace.head_rot;
        }
    }

    /// <summary>
    /// Lowers the upper arms from the T pose by 35 degrees and keeps that as their rest.
    /// </summary>
    public void setAPos()
    {
        foreach (bool left in new[] { true, false })
        {
            string name = left ? "LeftUpperArm" : "RightUpperArm";
            if (!human2skeleton.TryGetValue(name, out Transform arm)) continue;
            arm.rotation = Quaternion.AngleAxis(left ? -A_POSE_ANGLE : A_POSE_ANGLE, m_root.forward) * arm.rotation;
            m_rest[name] = arm.localRotation;
        }
    }

    IEnumerable<Transform> HandBones()
    {
        foreach (string name in new[] { "LeftHand", "RightHand" })
            if (human2skeleton.TryGetValue(name, out Transform t)) yield return t;
        foreach (bool left in new[] { true, false })
            foreach (string name in FingerNames(left))
                if (human2skeleton.TryGetValue(name, out Transform t)) yield return t;
    }

    public void SaveHandPose()
    {
        m_hand_pose.Clear();
        foreach (Transform t in HandBones()) m_hand_pose[t] = t.localRotation;
    }

    public void LoadHandPose()
    {
        foreach (KeyValuePair<Transform, Quaternion> kv in m_hand_pose) kv.Key.localRotation = kv.Value;
    }

    static float WeightForDistance(float dis)
    {
        if (dis < 0.13f) return 1f;
        return 1f - Mathf.Clamp01((dis - 0.13f) * 11f);
    }

    /// <summary>
    /// A hand close to the face (within about 0.22 of a point 0.15 above the head) is pulled forward, by up to
    /// the arm's reach times 0.24, and the arm bends to reach it (two-bone IK). With blend, each arm moves half
    /// way from its last pose, which damps jitter.
    /// </summary>
    public void TowbonesIK(Transform root, bool blend)
    {
        if (!human2skeleton.TryGetValue("Head", out Transform head)) return;
        Vector3 hinge = head.position + root.up * 0.15f;
        foreach (bool left in new[] { true, false })
        {
            string side = left ? "Left" : "Right";
            if (!human2skeleton.TryGetValue(side + "UpperArm", out Transform upper)
                || !human2skeleton.TryGetValue(side + "LowerArm", out Transform lower)
                || !human2skeleton.TryGetValue(side + "Hand", out Transform hand)) continue;
            float reach = Vector3.Distance(upper.position, lower.position) + Vector3.Distance(lower.position, hand.position);
            float w = WeightForDistance(Vector3.Distance(hinge, hand.position));
            Vector3 target = hand.position + root.forward * 0.24f * reach * w;
            SolveTwoBone(upper, lower, hand, target);
            if (blend && m_has_last)
            {
                upper.rotation = Quaternion.Slerp(left ? m_last_left_upper : m_last_right_upper, upper.rotation, 0.5f);
                lower.rotation = Quaternion.Slerp(left ? m_last_left_lower : m_last_right_lower, lower.rotation, 0.5f);
            }
            if (left) { m_last_left_upper = upper.rotation; m_last_left_lower = lower.rotation; }
            else { m_last_right_upper = upper.rotation; m_last_right_lower = lower.rotation; }
        }
        m_has_last = true;
    }

    static void SolveTwoBone(Transform upper, Transform lower, Transform hand, Vector3 target)
    {
        Vector3 a = upper.position, b = lower.position, c = hand.position;
        float ab = Vector3.Distance(a, b), bc = Vector3.Distance(b, c);
        float at = Mathf.Clamp(Vector3.Distance(a, target), 0.0001f, ab + bc - 0.0001f);
        Vector3 axis = Vector3.Cross(b - a, c - b);
        if (axis == Vector3.zero || ab <= 0f || bc <= 0f) return;
        // Bend the elbow to the angle the target's distance needs (law of cosines), then turn the upper arm
        // so the hand points at the target.
        float cur = Vector3.Angle(a - b, c - b);
        float want = Mathf.Acos(Mathf.Clamp((ab * ab + bc * bc - at * at) / (2f * ab * bc), -1f, 1f)) * Mathf.Rad2Deg;
        lower.rotation = Quaternion.AngleAxis(cur - want, axis.normalized) * lower.rotation;
        upper.rotation = Quaternion.FromToRotation(hand.position - a, target - a) * upper.rotation;
    }

    /// <summary>
    /// Keeps the elbows from folding shut: the angle between upper and lower arm stays at least 30 degrees.
    /// </summary>
    public void LimbOptRetarget()
    {
        foreach (string side in new[] { "Left", "Right" })
        {
            if (!human2skeleton.TryGetValue(side + "UpperArm", out Transform upper)
                || !human2skeleton.TryGetValue(side + "LowerArm", out Transform lower)
                || !human2skeleton.TryGetValue(side + "Hand", out Transform hand)) continue;
            Vector3 a = upper.position, b = lower.position, c = hand.position;
            float angle = Vector3.Angle(a - b, c - b);
            Vector3 axis = Vector3.Cross(c - b, a - b);
            if (angle < ELBOW_MIN_ANGLE && axis != Vector3.zero)
            {
                lower.rotation = Quaternion.AngleAxis(angle - ELBOW_MIN_ANGLE, axis.normalized) * lower.rotation;
            }
        }
    }

    /// <summary>
    /// The tracked hands: finger rotations and wrist rotation of each.
    /// </summary>
    public void getHandrot()
    {
        PelsaNiaHandler handler = PelsaNiaHandler.GetInstance();
        if (handler == null || handler.CurLeftHand == null) return;
        handler.CurLeftHand.rot.CopyTo(leftrothand, 0);
        handler.CurRightHand.rot.CopyTo(rightrothand, 0);
        leftrot_root = handler.CurLeftHand.root_rot;
        rightrot_root = handler.CurRightHand.root_rot;
    }

    public void localScale(string boneName, Vector3 scale)
    {
        if (human2skeleton.TryGetValue(boneName, out Transform t))
        {
            t.localScale = scale;
        }
    }
}
