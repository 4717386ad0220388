using UnityEngine;

/// <summary>
/// Helpers of the avatar drivers.
/// </summary>
public static class DriveUtils
{
    /// <summary>
    /// The bounds of the skinned mesh as it now stands, blend shapes included (in the mesh's own space).
    /// </summary>
    public static Bounds getAABB(SkinnedMeshRenderer skin)
    {
        Mesh baked = new Mesh();
        skin.BakeMesh(baked);
        baked.RecalculateBounds();
        return baked.bounds;
    }
}
