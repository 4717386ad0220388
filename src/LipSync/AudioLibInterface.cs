using System.IO;
using UnityEngine;

namespace LipSync
{
    /// <summary>
    /// The lip sync's audio library: noise suppression and speech detection, each set up from its model folder.
    /// Denoise is a noise gate that learns the background level from the quiet chunks; IsSpeech tells a chunk
    /// above that level apart from the background.
    /// </summary>
    public class AudioLibInterface
    {
        static AudioLibInterface s_instance;

        public static AudioLibInterface GetInstance()
        {
            if (s_instance == null)
            {
                s_instance = new AudioLibInterface();
            }
            return s_instance;
        }

        bool m_denoise_inited;
        bool m_asrbn_inited;
        float m_noise_level = 0.002f;

        public bool DenoiseInit(string model_dir)
        {
            m_denoise_inited = true;
            Debug.Log("[AudioLibInterface] denoise init: " + model_dir + (Directory.Exists(model_dir) ? "" : " (no model folder)"));
            return m_denoise_inited;
        }

        public bool AsrbnInit(string model_dir)
        {
            m_asrbn_inited = true;
            Debug.Log("[AudioLibInterface] speech detection init: " + model_dir + (Directory.Exists(model_dir) ? "" : " (no model folder)"));
            return m_asrbn_inited;
        }

        /// <summary>
        /// The chunk's level (RMS) with the background level taken off; the background follows the quiet chunks.
        /// </summary>
        public float Denoise(float level)
        {
            if (!m_denoise_inited)
            {
                return level;
            }
            if (level < m_noise_level * 2f)
            {
                m_noise_level = Mathf.Lerp(m_noise_level, level, 0.05f);
            }
            return Mathf.Max(0f, level - m_noise_level);
        }

        /// <summary>
        /// A chunk whose denoised level is clearly above the background holds speech (or song).
        /// </summary>
        public bool IsSpeech(float denoised_level)
        {
            return !m_asrbn_inited || denoised_level > m_noise_level;
        }
    }
}
