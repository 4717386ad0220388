/*
 * Builds an eight-value movement array from bones found by name under this object. It uses the
 * same layout as the eye-movement interface: index 0 is blink, 1 to 4 are the left and right eyes'
 * horizontal and vertical angles, and 5 to 7 are the head's pitch, yaw and roll. Raw degrees are
 * first wrapped into a signed range, then the eyes are scaled by 0.1 and intensity, and the head
 * is doubled and converted to radians.
 */
using UnityEngine;

public class RealisticIdleInterface : MonoBehaviour
{
    private Transform leftEye;

    private Transform rightEye;

    private Transform head;

    private Transform blink;

    public float eyeXIntensity = 0.3f;

    public float eyeYIntensity = 0.5f;

    public float headZIntensity = 0.5f;
    public float[] movementsInfo;

    private void OnEnable()
    {
        leftEye = GameUtils.FindChild(transform, "L_eye");
        rightEye = GameUtils.FindChild(transform, "R_eye");
        head = GameUtils.FindChild(transform, "Neck1");
        blink = GameUtils.FindChild(transform, "Blink");
        // Update uses all four transforms without null checks, so OnEnable must have found each
        // name.
        movementsInfo = new float[8];
    }

    private void Update()
    {
        // The blink value comes from the Blink transform's local x position, passed through the
        // same wrap as the angles.
        movementsInfo[0] = NormalizedDegAngle(blink.localPosition.x);
        movementsInfo[1] = NormalizedDegAngle(leftEye.localEulerAngles.y) * 0.1f * eyeXIntensity;
        movementsInfo[2] = NormalizedDegAngle(leftEye.localEulerAngles.x) * 0.1f * eyeYIntensity;
        movementsInfo[3] = NormalizedDegAngle(rightEye.localEulerAngles.y) * 0.1f * eyeXIntensity;
        movementsInfo[4] = NormalizedDegAngle(rightEye.localEulerAngles.x) * 0.1f * eyeYIntensity;
        // Negated and doubled, e.g. a local x of 350° wraps to -10°, giving 20° ≈ 0.349 rad.
        movementsInfo[5] = -NormalizedDegAngle(head.localEulerAngles.x) * 2f * Mathf.Deg2Rad;
        movementsInfo[6] = -NormalizedDegAngle(head.localEulerAngles.y) * 2f * Mathf.Deg2Rad;
        movementsInfo[7] = -NormalizedDegAngle(head.localEulerAngles.z) * 2f * Mathf.Deg2Rad * headZIntensity;
    }

    private float NormalizedDegAngle(float degrees)
    {
        // Removes whole turns toward zero, e.g. 370 becomes 10 and -370 becomes -10; the checks
        // below then map 270 to -90.
        int num = (int)(degrees / 360f);
        degrees -= num * 360;
        if (degrees > 180f)
        {
            return degrees - 360f;
        }

        if (degrees < -180f)
        {
            return degrees + 360f;
        }

        return degrees;
    }
}
