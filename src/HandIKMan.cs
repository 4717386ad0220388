using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Poses the model's hands from the tracked hands: while a hand is tracked (its id is 0 or more) the wrist and the
/// 15 finger bones move half way each frame toward their rest rotation turned by the tracked one; an untracked
/// hand eases back to rest.
/// </summary>
public class HandIKMan
{
    class Hand
    {
        public Transform wrist;
        public Quaternion wrist_rest;
        public Transform[] fingers;
        public Quaternion[] rest;
    }

    Hand m_left, m_right;

    public void Init(Transform root, Dictionary<string, Transform> human2skeleton)
    {
        m_left = Build(human2skeleton, true);
        m_right = Build(human2skeleton, false);
    }

    static Hand Build(Dictionary<string, Transform> map, bool left)
    {
        Hand hand = new Hand();
        map.TryGetValue(left ? "LeftHand" : "RightHand", out hand.wrist);
        hand.wrist_rest = hand.wrist != null ? hand.wrist.localRotation : Quaternion.identity;
        string[] names = HumanSkeletonDrive.FingerNames(left);
        hand.fingers = new Transform[names.Length];
        hand.rest = new Quaternion[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            map.TryGetValue(names[i], out hand.fingers[i]);
            hand.rest[i] = hand.fingers[i] != null ? hand.fingers[i].localRotation : Quaternion.identity;
        }
        return hand;
    }

    public void Update(Quaternion[] rot, Quaternion root_rot, int id, bool isLeft)
    {
        Hand hand = isLeft ? m_left : m_right;
        if (hand == null)
        {
            return;
        }
        bool tracked = id >= 0;
        if (hand.wrist != null)
        {
            Quaternion want = tracked ? hand.wrist_rest * root_rot : hand.wrist_rest;
            hand.wrist.localRotation = Quaternion.Slerp(hand.wrist.localRotation, want, 0.5f);
        }
        for (int i = 0; i < hand.fingers.Length; i++)
        {
            if (hand.fingers[i] == null) continue;
            Quaternion want = tracked && i < rot.Length ? hand.rest[i] * rot[i] : hand.rest[i];
            hand.fingers[i].localRotation = Quaternion.Slerp(hand.fingers[i].localRotation, want, 0.5f);
        }
    }

    /// <summary>
    /// Puts the hands back at rest and lets them go.
    /// </summary>
    public void Close()
    {
        foreach (Hand hand in new[] { m_left, m_right })
        {
            if (hand == null) continue;
            if (hand.wrist != null) hand.wrist.localRotation = hand.wrist_rest;
            for (int i = 0; i < hand.fingers.Length; i++)
                if (hand.fingers[i] != null) hand.fingers[i].localRotation = hand.rest[i];
        }
        m_left = m_right = null;
    }
}
