using UnityEngine;

/// <summary>
/// One swinging bone (hair, cloth) driven by its SpringManager: the bone turns so that its tip follows a point
/// that is pulled back toward the rest direction, keeps part of its speed, feels the outside force (wind, from
/// WindEffect) and is pushed out of the SpringColliders.
/// </summary>
public class SpringBone : MonoBehaviour
{
    /// <summary>
    /// The bone's tip; without one the tip is a point boneLength along boneAxis.
    /// </summary>
    public Transform child;

    public Vector3 boneAxis = new Vector3(0, -1, 0);

    public float boneLength = 0.1f;

    /// <summary>
    /// Radius of the tip, for the colliders.
    /// </summary>
    public float radius = 0.05f;

    /// <summary>
    /// Share of the tip's speed kept from one update to the next (SpringManager sets it).
    /// </summary>
    public float alpha = 0.9f;

    /// <summary>
    /// Share of the way back to the rest direction the tip is pulled each update (SpringManager sets it).
    /// </summary>
    public float beta = 0.5f;

    /// <summary>
    /// Outside force on the tip, in world space per update.
    /// </summary>
    public Vector3 springForce = Vector3.zero;

    public SpringCollider[] colliders;

    private Quaternion localRotation;
    private Vector3 restTip;
    private Vector3 currTipPos;
    private Vector3 prevTipPos;
    private float springLength;
    private bool inited;

    /// <summary>
    /// Takes the bone's present pose as its rest pose and puts the tip there at rest.
    /// </summary>
    public void InitSpring()
    {
        localRotation = transform.localRotation;
        restTip = child != null ? child.localPosition : boneAxis.normalized * boneLength;
        springLength = restTip.magnitude;
        currTipPos = transform.TransformPoint(restTip);
        prevTipPos = currTipPos;
        inited = true;
    }

    /// <summary>
    /// One step: moves the tip and turns the bone toward it.
    /// </summary>
    public void UpdateSpring()
    {
        if (!inited)
        {
            InitSpring();
        }
        if (springLength <= 0)
        {
            return;
        }
        // Rest pose of this update, relative to the parent as it is now.
        transform.localRotation = localRotation;
        Vector3 restPos = transform.TransformPoint(restTip);

        Vector3 velocity = (currTipPos - prevTipPos) * alpha;
        Vector3 next = currTipPos + velocity + (restPos - currTipPos) * beta + springForce;

        // Keeps the tip at the bone's length from its root.
        Vector3 root = transform.position;
        next = root + (next - root).normalized * springLength;

        if (colliders != null)
        {
            foreach (SpringCollider col in colliders)
            {
                if (col == null)
                {
                    continue;
                }
                Vector3 d = next - col.transform.position;
                float min = col.radius + radius;
                if (d.sqrMagnitude < min * min && d.sqrMagnitude > 0)
                {
                    next = col.transform.position + d.normalized * min;
                    next = root + (next - root).normalized * springLength;
                }
            }
        }

        prevTipPos = currTipPos;
        currTipPos = next;

        Vector3 from = transform.TransformDirection(restTip);
        Vector3 to = currTipPos - root;
        transform.rotation = Quaternion.FromToRotation(from, to) * transform.rotation;
    }
}
