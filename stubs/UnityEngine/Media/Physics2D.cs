// Stand-in for Unity's 2D physics components (engine stand-in): bodies, colliders and joints hold their settings;
// there is no simulation, so nothing moves and no collision messages are sent by the stand-in itself.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }
    [Flags] public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7 }

    [DisallowMultipleComponent]
    public sealed class Rigidbody2D : Component
    {
        float m_Mass = 1f;
        public RigidbodyType2D bodyType { get; set; } = RigidbodyType2D.Dynamic;
        public bool isKinematic { get => bodyType == RigidbodyType2D.Kinematic; set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        public RigidbodyConstraints2D constraints { get; set; }
        public bool freezeRotation { get => (constraints & RigidbodyConstraints2D.FreezeRotation) != 0; set => constraints = value ? constraints | RigidbodyConstraints2D.FreezeRotation : constraints & ~RigidbodyConstraints2D.FreezeRotation; }
        public bool simulated { get; set; } = true;
        public float gravityScale { get; set; } = 1f;
        public float mass { get => m_Mass; set => m_Mass = Mathf.Max(0.0001f, value); }
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public Vector2 position { get => transform.position; set => transform.position = new Vector3(value.x, value.y, transform.position.z); }
        public float rotation { get => transform.eulerAngles.z; set { Vector3 e = transform.eulerAngles; transform.eulerAngles = new Vector3(e.x, e.y, value); } }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
        public bool isTrigger { get; set; }
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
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
                if (value < 0) throw new ArgumentOutOfRangeException(nameof(value), "Path count must not be negative");
                while (m_Paths.Count > value) m_Paths.RemoveAt(m_Paths.Count - 1);
                while (m_Paths.Count < value) m_Paths.Add(new Vector2[0]);
            }
        }
        public Vector2[] points { get => pathCount > 0 ? GetPath(0) : new Vector2[0]; set { pathCount = 1; SetPath(0, value); } }
        public int GetTotalPointCount() => m_Paths.Sum(p => p.Length);
        public Vector2[] GetPath(int index)
        {
            if (index < 0 || index >= m_Paths.Count) throw new ArgumentOutOfRangeException(nameof(index), "Path " + index + " does not exist.");
            return (Vector2[])m_Paths[index].Clone();
        }
        public void SetPath(int index, Vector2[] points)
        {
            if (points == null) throw new ArgumentNullException(nameof(points));
            if (index < 0 || index >= m_Paths.Count) throw new ArgumentOutOfRangeException(nameof(index), "Path " + index + " does not exist.");
            m_Paths[index] = (Vector2[])points.Clone();
        }
        public void SetPath(int index, List<Vector2> points) => SetPath(index, points?.ToArray());
    }

    [RequireComponent(typeof(Rigidbody2D))]
    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody { get; set; }
        public bool enableCollision { get; set; }
        public float breakForce { get; set; } = float.PositiveInfinity;
        public float breakTorque { get; set; } = float.PositiveInfinity;
        public Rigidbody2D attachedRigidbody => GetComponent<Rigidbody2D>();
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

    // What OnCollisionEnter2D and friends receive; the core or a test builds it when it reports a contact.
    public class Collision2D
    {
        public Collision2D() { }
        public Collision2D(Collider2D collider, Collider2D otherCollider, Vector2 relativeVelocity)
        { this.collider = collider; this.otherCollider = otherCollider; this.relativeVelocity = relativeVelocity; }
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public Rigidbody2D rigidbody => collider != null ? collider.attachedRigidbody : null;
        public Rigidbody2D otherRigidbody => otherCollider != null ? otherCollider.attachedRigidbody : null;
        public Transform transform => collider != null ? collider.transform : null;
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public Vector2 relativeVelocity { get; internal set; }
        public bool enabled { get; internal set; } = true;
    }
}
