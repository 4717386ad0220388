/*
 * Each frame, copies the eight movement values from the EyeAndHeadAnimator on the same object and
 * rescales them. Eye values are divided by 18 (horizontal, sign flipped) or 24 (vertical) and
 * scaled by intensity, and the other values are divided by 20. The array is set to null when the
 * animator has no data, which consumers treat as unavailable.
 */
using RealisticEyeMovements;
using UnityEngine;

public class RealisticEyeMovementsInterface : MonoBehaviour
{
    private EyeAndHeadAnimator m_Animator;

    [HideInInspector]
    public float[] movementsInfo;

    public float eyeXIntensity = 1f;
    public float eyeYIntensity = 1f;

    private void OnEnable()
    {
        m_Animator = GetComponent<EyeAndHeadAnimator>();

        movementsInfo = new float[8];
    }

    private void Update()
    {
        if (m_Animator == null || m_Animator.movementsInfo == null)
        {
            // Null signals no data; the array is recreated on the next frame that has data.
            movementsInfo = null;
            return;
        }

        if (movementsInfo == null)
        {
            movementsInfo = new float[8];
        }

        var info = m_Animator.movementsInfo;

        movementsInfo[0] = info[0];
        // E.g. info[1] = 9 with intensity 1 gives -9 / 18 = -0.5.
        movementsInfo[1] = -info[1] / 18f * eyeXIntensity;
        movementsInfo[2] = info[2] / 24f * eyeYIntensity;
        movementsInfo[3] = -info[3] / 18f * eyeXIntensity;
        movementsInfo[4] = info[4] / 24f * eyeYIntensity;
        movementsInfo[5] = info[5] / 20f;
        movementsInfo[6] = info[6] / 20f;
        movementsInfo[7] = info[7] / 20f;
    }
}
