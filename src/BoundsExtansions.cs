using UnityEngine;

/// <summary>
/// An utility class provide some basic bounds management functions
/// </summary>

public static class BoundsExtansions
{
    // Methods
    /// <summary>
    /// Clear the given bounds
    /// Only affect the bounds passed and will not modify the AABB in children.
    /// </summary>
    public static void Clear(this ref Bounds aabb)
    {
        // Inverted box with min above max, so the first Encapsulate sets both corners to that
        // point.
        aabb.min = new Vector3(999999f, 999999f, 999999f);
        aabb.max = new Vector3(-999999f, -999999f, -999999f);
    }

    public static void Merge(this ref Bounds aabb, Bounds aabb2)
    {
        aabb.Encapsulate(aabb2);
    }
    /// <summary>
    /// Is a point in the AABB, with offset
    /// </summary>
    public static bool IsPointIn(this Bounds aabb, Vector3 v, float offset)
    {
        // The offset widens every face. Points on a widened face count as inside, and a negative
        // offset shrinks the box.
        if ((v.x > (aabb.max.x + offset)) || (v.x < (aabb.min.x - offset)) || (v.y > (aabb.max.y + offset)) || (v.y < (aabb.min.y - offset)) || (v.z > (aabb.max.z + offset)) || (v.z < (aabb.min.z - offset)))
            return false;
        return true;
    }

    public static void  Build(this ref Bounds aabb, Vector3[] lstVerPos)
    {
        Clear(ref aabb);
        for (int i = 0; i < lstVerPos.Length; ++i)
        {
            aabb.Encapsulate(lstVerPos[i]);
        }
    }

    /// <summary>
    /// Overlap test of two AABB
    /// </summary>
    public static bool AABBAABBOverlap(Bounds aabb1, Bounds aabb2)
    {
        // Tests each axis for a gap; boxes that only touch still overlap.
        if (aabb1.min.x > aabb2.max.x)
            return false;
        if (aabb2.min.x > aabb1.max.x)
            return false;
        if (aabb1.min.y > aabb2.max.y)
            return false;
        if (aabb2.min.y > aabb1.max.y)
            return false;
        if (aabb1.min.z > aabb2.max.z)
            return false;
        if (aabb2.min.z > aabb1.max.z)
            return false;
        return true;
    }
}
