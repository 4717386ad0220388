// Stand-in for the RealisticEyeMovements plugin's animator (plugin stand-in): the component that moves a
// character's eyes, lids and head while idle, and reports the result in movementsInfo: [0] blink (0 open, 1 shut),
// [1] left eye yaw and [2] pitch, [3] right eye yaw and [4] pitch (degrees), [5..7] head pitch, yaw and roll
// (degrees). Here a plain idle model: a blink of 0.15 s every 2 to 6 s, and a saccade every 1 to 3 s to a point
// within 12 degrees sideways and 8 up or down, which both eyes look at and the head turns a third of the way to.
using UnityEngine;

namespace RealisticEyeMovements
{
    public class EyeAndHeadAnimator : MonoBehaviour
    {
        public float[] movementsInfo = new float[8];

        float m_NextBlink, m_BlinkEnd, m_NextSaccade;
        float m_Yaw, m_Pitch;

        void Update()
        {
            float now = Time.time;
            if (now >= m_NextBlink)
            {
                m_BlinkEnd = now + 0.15f;
                m_NextBlink = now + Random.Range(2f, 6f);
            }
            if (now >= m_NextSaccade)
            {
                m_Yaw = Random.Range(-12f, 12f);
                m_Pitch = Random.Range(-8f, 8f);
                m_NextSaccade = now + Random.Range(1f, 3f);
            }
            movementsInfo[0] = now < m_BlinkEnd ? 1f : 0f;
            movementsInfo[1] = movementsInfo[3] = m_Yaw;
            movementsInfo[2] = movementsInfo[4] = m_Pitch;
            movementsInfo[5] = m_Pitch / 3f;
            movementsInfo[6] = m_Yaw / 3f;
            movementsInfo[7] = 0f;
        }
    }
}
