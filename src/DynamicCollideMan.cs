using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Colliders on the body for the model's swinging parts (hair, clothes): autoAddDynamicCollider puts a
/// SpringCollider on the head, neck, chest and arms, sized for the model's height; init collects every
/// SpringCollider under the model, and LateUpdate keeps each one's radius (world units) in step with its bone's
/// scale, so they follow the model's scaling and the body-part effects.
/// </summary>
public class DynamicCollideMan
{
    /// <summary>Bone and radius for a model 1.6 tall.</summary>
    static readonly KeyValuePair<string, float>[] COLLIDERS = new KeyValuePair<string, float>[] {
        new KeyValuePair<string, float>("Head", 0.1f), new KeyValuePair<string, float>("Neck", 0.05f),
        new KeyValuePair<string, float>("Chest", 0.12f), new KeyValuePair<string, float>("UpperChest", 0.12f),
        new KeyValuePair<string, float>("LeftUpperArm", 0.05f), new KeyValuePair<string, float>("RightUpperArm", 0.05f),
        new KeyValuePair<string, float>("LeftLowerArm", 0.04f), new KeyValuePair<string, float>("RightLowerArm", 0.04f),
    };

    readonly List<KeyValuePair<SpringCollider, float>> m_colliders = new List<KeyValuePair<SpringCollider, float>>();

    public void autoAddDynamicCollider(Transform root, HumanSkeletonDrive drive)
    {
        float size = drive.tall > 0f ? drive.tall / 1.6f : 1f;
        foreach (KeyValuePair<string, float> c in COLLIDERS)
        {
            if (!drive.human2skeleton.TryGetValue(c.Key, out Transform bone)) continue;
            GameObject go = new GameObject("DynamicCollider_" + c.Key);
            go.transform.SetParent(bone, false);
            go.AddComponent<SpringCollider>().radius = c.Value * size;
        }
    }

    public void init(Transform root)
    {
        m_colliders.Clear();
        foreach (SpringCollider col in root.GetComponentsInChildren<SpringCollider>(true))
        {
            float scale = col.transform.lossyScale.x;
            m_colliders.Add(new KeyValuePair<SpringCollider, float>(col, scale != 0f ? col.radius / scale : col.radius));
        }
    }

    public void LateUpdate()
    {
        foreach (KeyValuePair<SpringCollider, float> kv in m_colliders)
        {
            if (kv.Key != null)
            {
                kv.Key.radius = kv.Value * kv.Key.transform.lossyScale.x;
            }
        }
    }
}
