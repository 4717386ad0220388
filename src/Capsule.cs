/*
 * Models a capsule as the segment p0 to p1 swept by a radius, set either from a center, half
 * length and rotation or from two endpoints. The support queries return the endpoint farthest
 * along a direction, and the index they report selects the same point again through GetVertex.
 */
using UnityEngine;

public struct CAPSULE
{
    private Vector3 mCenter;

    public Vector3 Center
    {
        get { return mCenter; }
    }

    public float mRadius;

    public float Radius
    {
        get { return mRadius; }
        set { mRadius = value; }
    }

    public Vector3 p0, p1;
    public Vector3 P0
    {
        get { return p0; }
        set { p0 = value; }
    }

    public Vector3 P1
    {
        get { return p1; }
        set { p1 = value; }
    }

    public CAPSULE(Vector3 center,
        float halfLen, float radius, Quaternion rot)
    {
        mCenter = center;
        mRadius = radius;

        // With center at the origin, halfLen 2 and identity rotation, p0 is (0,2,0) and p1 is
        // (0,-2,0).
        p0 = mCenter + rot * new Vector3(0, halfLen, 0);
        p1 = mCenter + rot * new Vector3(0, -halfLen, 0);
    }

    public void Init(Vector3 center,
        float halfLen, float radius, Quaternion rot)
    {
        mCenter = center;
        mRadius = radius;

        p0 = mCenter + rot * new Vector3(0, halfLen, 0);
        p1 = mCenter + rot * new Vector3(0, -halfLen, 0);
    }

    public void Init(Vector3 p0_, Vector3 p1_, float radius)
    {
        p0 = p0_;
        p1 = p1_;

        mCenter = (p0 + p1) * 0.5f;
        mRadius = radius;
    }

    public float getMargin()
    {
        return mRadius;
    }


    public Vector3 supportSweepLocal(Vector3 dir)
    {
        // On a tie p1 wins because the test is strict.
        if (Vector3.Dot(p0, dir) > Vector3.Dot(p1, dir)) return p0;
        return p1;
    }

    public Vector3 supportSweepLocal(Vector3 dir, ref int index)
    {
        if (Vector3.Dot(p0, dir) > Vector3.Dot(p1, dir)) { index = 0; return p0; }
        index = 1;
        return p1;
    }

    public Vector3 GetVertex(int index)
    {
        // Any index other than 0 yields p1.
        if (index == 0) return p0;
        return p1;
    }
}
