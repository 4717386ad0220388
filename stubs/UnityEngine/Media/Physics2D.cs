// Stand-in for Unity's 2D physics components (engine stand-in): bodies, colliders and joints hold their settings;
// there is no simulation, so nothing moves and no collision messages are sent by the stand-in itself.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1 }
    [Flags] public enum RigidbodyConstraints2D { FreezeRotation = 4 }

    [DisallowMultipleComponent]
    public sealed class Rigidbody2D : Component
    {
        float m_Mass = 1f;
        public RigidbodyType2D bodyType { get; set; } = RigidbodyType2D.Dynamic;
        public RigidbodyConstraints2D constraints { get; set; }
        public bool simulated { get; set; } = true;
        public float gravityScale { get; set; } = 1f;
        public float mass { get => m_Mass; set => m_Mass = Mathf.Max(0.0001f, value); }
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        Vector2 m_Size = Vector2.one;
        public Vector2 size { get => m_Size; set => m_Size = new Vector2(Mathf.Max(0.0001f, value.x), Mathf.Max(0.0001f, value.y)); }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        float m_Radius = 0.5f;
        public float radius { get => m_Radius; set => m_Radius = Mathf.Max(0.0001f, value); }
    }

    public sealed class PolygonCollider2D : Collider2D
    {
        readonly List<Vector2[]> m_Paths = new List<Vector2[]> { new[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) } };
        public int pathCount
        {
            get => m_Paths.Count;
            set
            {
                while (m_Paths.Count > value) m_Paths.RemoveAt(m_Paths.Count - 1);
                while (m_Paths.Count < value) m_Paths.Add(new Vector2[0]);
            }
        }
        public void SetPath(int index, Vector2[] points) { m_Paths[index] = (Vector2[])points.Clone(); }
    }

    [RequireComponent(typeof(Rigidbody2D))]
    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody { get; set; }
        public bool enableCollision { get; set; }
        public float breakForce { get; set; } = float.PositiveInfinity;
        public float breakTorque { get; set; } = float.PositiveInfinity;
    }

    public sealed class RelativeJoint2D : Joint2D
    {
        float m_MaxForce = 10000f, m_MaxTorque = 10000f, m_Correction = 0.3f;
        public float maxForce { get => m_MaxForce; set => m_MaxForce = Mathf.Clamp(value, 0f, 1000000f); }
        public float maxTorque { get => m_MaxTorque; set => m_MaxTorque = Mathf.Clamp(value, 0f, 1000000f); }
        public float correctionScale { get => m_Correction; set => m_Correction = Mathf.Clamp01(value); }
        public bool autoConfigureOffset { get; set; } = true;
        public Vector2 linearOffset { get; set; }
        public float angularOffset { get; set; }
    }

    // What OnCollisionEnter2D receives; with no simulation the stand-in never sends one.
    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public Vector2 relativeVelocity { get; internal set; }
    }
}
