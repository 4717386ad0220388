// Stand-in for the RealisticEyeMovements plugin's animator (plugin stand-in): the component that moves a
// character's eyes, lids and head, and reports the result in movementsInfo: [0] blink, [1] left eye yaw and
// [2] pitch, [3] right eye yaw and [4] pitch (degrees), [5..7] head angles. Its procedural animation is an engine
// part, a plain stand-in here: the eyes look straight ahead, nothing blinks and the head stays still, so every
// value is 0.
using UnityEngine;

namespace RealisticEyeMovements
{
    public class EyeAndHeadAnimator : MonoBehaviour
    {
        public float[] movementsInfo = new float[8];
    }
}
