using PelsaNia;
using UnityEngine;

/// <summary>
/// Face drive of the built-in 3D roles (on their prefabs). Their face mesh has one blend shape per tracked
/// channel, in channel order; each frame the tracked face sets them, unless an expression is shown
/// (PlayExpBlendShape) or the role is the reference model of the expression mapping (isMapping), which only shows
/// the chosen shape.
/// </summary>
public class DefaultRoleDrive : MonoBehaviour
{
    [HideInInspector]
    public bool isMapping;

    /// <summary>
    /// The role has a breathing idle motion, played when it is shown (ActionManager.PlayAction3D("0")).
    /// </summary>
    public bool breathAnimEnable = true;

    /// <summary>
    /// Height of the model at scale 1, set on the prefab.
    /// </summary>
    public float roleHeight = 1.6f;

    private int expIndex = -1;
    private SkinnedMeshRenderer[] skins;

    public float GetRoleHeight()
    {
        return roleHeight;
    }

    /// <summary>
    /// Shows the blend shape with this number at full weight on every face mesh that has it, all others at 0;
    /// -1 shows none and gives the face back to tracking.
    /// </summary>
    public void PlayExpBlendShape(int index)
    {
        expIndex = index;
        Apply(null);
    }

    void LateUpdate()
    {
        if (isMapping || expIndex >= 0)
        {
            return;
        }
        PelsaNiaHandler handler = PelsaNiaHandler.GetInstance();
        if (handler == null || handler.CurFace == null)
        {
            return;
        }
        Apply(handler.CurFace.expressions);
    }

    private void Apply(float[] weights)
    {
        if (skins == null)
        {
            skins = GetComponentsInChildren<SkinnedMeshRenderer>();
        }
        foreach (SkinnedMeshRenderer skin in skins)
        {
            if (skin == null || skin.sharedMesh == null)
            {
                continue;
            }
            int count = skin.sharedMesh.blendShapeCount;
            for (int i = 0; i < count; i++)
            {
                float w;
                if (weights != null)
                {
                    w = i < weights.Length ? Mathf.Clamp01(weights[i]) * 100 : 0;
                }
                else
                {
                    w = i == expIndex ? 100 : 0;
                }
                skin.SetBlendShapeWeight(i, w);
            }
        }
    }
}
