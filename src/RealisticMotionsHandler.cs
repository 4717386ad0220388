/*
 * A lazily found singleton that writes eye and head motion into a KsFaceInfo. When the face info
 * is valid, it adds eye gaze from the eye-movement interface onto expressions 10 to 17. Otherwise
 * it overwrites those expressions, the blink expressions 8 and 9 and the head pitch, yaw and roll
 * from the idle interface. Both interfaces are looked up among this object's children when it is
 * enabled.
 */
using UnityEngine;

public class RealisticMotionsHandler : MonoBehaviour
{
    private static RealisticMotionsHandler s_Instance;

    RealisticIdleInterface idleInterface;
    RealisticEyeMovementsInterface eyeMovementsInterface;
    public static RealisticMotionsHandler GetInstance()
    {
        if (s_Instance == null)
        {
            // The first successful lookup is cached; until then every call searches the scene
            // again.
            s_Instance = FindObjectOfType<RealisticMotionsHandler>();
        }

        return s_Instance;
    }

    private void OnEnable()
    {
        idleInterface = GetComponentInChildren<RealisticIdleInterface>();
        eyeMovementsInterface = GetComponentInChildren<RealisticEyeMovementsInterface>();
    }

    public void ProcessKsFaceInfo(PelsaNia.KsFaceInfo faceInfo, bool driveExp, bool useCrop)
    {
        // The eye interface sets its array to null when its animator has no data, so in that case
        // faceInfo is left untouched.
        if (idleInterface == null || eyeMovementsInterface == null || idleInterface.movementsInfo == null || eyeMovementsInterface.movementsInfo == null)
        {
            return;
        }


        // use faceInfo
        if (faceInfo.IsValid())
        {
            float[] currMoveInfo = eyeMovementsInterface.movementsInfo;

            if (driveExp)
            {
                if (useCrop)
                {
                    // Each axis is split into two slots, one per sign; clamping keeps each in 0 to
                    // 1, so at most one of each pair gets a non-zero value, e.g. currMoveInfo[1] =
                    // 0.4 adds 0.4 to slot 12 and 0 to slot 14.
                    faceInfo.expressions[10] += Mathf.Clamp01(currMoveInfo[2]); ;
                    faceInfo.expressions[11] += Mathf.Clamp01(currMoveInfo[4]); ;

                    faceInfo.expressions[12] += Mathf.Clamp01(currMoveInfo[1]); ;
                    faceInfo.expressions[13] += Mathf.Clamp01(-currMoveInfo[3]); ;

                    faceInfo.expressions[14] += Mathf.Clamp01(-currMoveInfo[1]); ;
                    faceInfo.expressions[15] += Mathf.Clamp01(currMoveInfo[3]); ;

                    faceInfo.expressions[16] += Mathf.Clamp01(-currMoveInfo[2]); ;
                    faceInfo.expressions[17] += Mathf.Clamp01(-currMoveInfo[4]); ;
                }
            }
        }
        // use idleinfo
        else
        {
            float[] currMoveInfo = idleInterface.movementsInfo;

            if (driveExp)
            {
                if (useCrop)
                {
                    // Assigned rather than added, so the idle pose fully replaces these
                    // expressions when no valid face is tracked.
                    faceInfo.expressions[10] = Mathf.Clamp01(currMoveInfo[2]); ;
                    faceInfo.expressions[11] = Mathf.Clamp01(currMoveInfo[4]); ;

                    faceInfo.expressions[12] = Mathf.Clamp01(currMoveInfo[1]); ;
                    faceInfo.expressions[13] = Mathf.Clamp01(-currMoveInfo[3]); ;

                    faceInfo.expressions[14] = Mathf.Clamp01(-currMoveInfo[1]); ;
                    faceInfo.expressions[15] = Mathf.Clamp01(currMoveInfo[3]); ;

                    faceInfo.expressions[16] = Mathf.Clamp01(-currMoveInfo[2]); ;
                    faceInfo.expressions[17] = Mathf.Clamp01(-currMoveInfo[4]); ;
                }

                // Both blink slots take the same clamped value.
                faceInfo.expressions[8] = Mathf.Clamp01(currMoveInfo[0]);
                faceInfo.expressions[9] = Mathf.Clamp01(currMoveInfo[0]);
            }


            // Head pose is set from idle data whether or not driveExp is set.
            faceInfo.pitch = currMoveInfo[5];
            faceInfo.yaw = currMoveInfo[6];
            faceInfo.roll = currMoveInfo[7];
        }


    }
}
