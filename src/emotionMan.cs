using UnityEngine;

/// <summary>
/// Smooths the face capture's emotion scores over frames, so that an emotion the avatar shows does not flicker:
/// each frame every score moves a fifth of the way toward the new one.
/// </summary>
public class emotionMan
{
    const float SMOOTH = 0.2f;
    float[] m_values = new float[System.Enum.GetValues(typeof(EmotionType)).Length];

    public void update(float[] emotions)
    {
        for (int i = 0; i < m_values.Length && i < emotions.Length; i++)
        {
            m_values[i] = Mathf.Lerp(m_values[i], Mathf.Clamp01(emotions[i]), SMOOTH);
        }
    }

    public float get(EmotionType type)
    {
        return m_values[(int)type];
    }
}
