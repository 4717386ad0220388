using UnityEngine;

namespace LipSync
{
    /// <summary>
    /// The FastApi lip sync: it takes the voice in chunks of the push length (16 kHz samples) and turns each chunk
    /// into mouth expressions (VCFExpressionIndex order). How far the mouth opens follows the chunk's loudness
    /// (-50 dB closed, -15 dB fully open); its shape follows the voice's pitch, read from the zero crossings:
    /// low "u", then "o", "a", "e", and high "i". Successive chunks are blended by the lerp factor.
    /// </summary>
    public class FastApiInterface
    {
        public const int SAMPLE_RATE = 16000;

        static FastApiInterface s_instance;

        public static FastApiInterface GetInstance()
        {
            if (s_instance == null)
            {
                s_instance = new FastApiInterface();
            }
            return s_instance;
        }

        string m_model_dir;
        float m_gain = 1f;
        float m_lerp = 0.5f;
        int m_push_len = 1024;
        float[] m_exps = new float[(int)VCFExpressionIndex.ARKit_EXPRESSION_COUNT + 1];

        public float Level { get; private set; }

        public bool Init(string model_dir)
        {
            m_model_dir = model_dir;
            Debug.Log("[FastApiInterface] init: " + model_dir);
            return true;
        }

        /// <summary>
        /// 2D models (Live2D) draw the mouth smaller than 3D ones, so their mouths open a third further.
        /// </summary>
        public void SetParam(bool is2D = false)
        {
            m_gain = is2D ? 1.33f : 1f;
        }

        public void SetLerp(float lerp = 0.5f)
        {
            m_lerp = lerp;
        }

        public void SetPushDataLen(LipSyncHandler.DataLen len)
        {
            m_push_len = len == LipSyncHandler.DataLen.dataLen_512 ? 512 : 1024;
        }

        public int PushDataLen { get { return m_push_len; } }

        /// <summary>
        /// Analyses one chunk of the voice and updates the expressions.
        /// </summary>
        public void PushData(float[] samples)
        {
            float level = AudioLibInterface.GetInstance().Denoise(Rms(samples));
            Level = level;
            float open = AudioLibInterface.GetInstance().IsSpeech(level) ? OpenFromLevel(level) * m_gain : 0f;
            float[] target = new float[m_exps.Length];
            VowelShape(Pitch(samples), Mathf.Clamp01(open), target);
            for (int i = 0; i < m_exps.Length; i++)
            {
                m_exps[i] = Mathf.Lerp(m_exps[i], target[i], m_lerp);
            }
        }

        public float[] GetExpressions()
        {
            return m_exps;
        }

        internal static float Rms(float[] samples)
        {
            double sum = 0;
            for (int i = 0; i < samples.Length; i++) sum += samples[i] * samples[i];
            return samples.Length == 0 ? 0f : (float)System.Math.Sqrt(sum / samples.Length);
        }

        internal static float OpenFromLevel(float level)
        {
            if (level <= 0f) return 0f;
            float db = 20f * Mathf.Log10(level);
            return Mathf.Clamp01((db + 50f) / 35f);
        }

        /// <summary>
        /// The voice's pitch in Hz, from how often the signal crosses zero.
        /// </summary>
        internal static float Pitch(float[] samples)
        {
            int crossings = 0;
            for (int i = 1; i < samples.Length; i++)
            {
                if ((samples[i - 1] < 0f) != (samples[i] < 0f)) crossings++;
            }
            return samples.Length < 2 ? 0f : crossings * 0.5f * SAMPLE_RATE / samples.Length;
        }

        /// <summary>
        /// 0 "u", 1 "o", 2 "a", 3 "e", 4 "i".
        /// </summary>
        internal static int Vowel(float pitch)
        {
            if (pitch < 400f) return 0;
            if (pitch < 800f) return 1;
            if (pitch < 1500f) return 2;
            if (pitch < 2500f) return 3;
            return 4;
        }

        static void VowelShape(float pitch, float open, float[] exps)
        {
            switch (Vowel(pitch))
            {
                case 0:
                    exps[(int)VCFExpressionIndex.jawOpen] = 0.3f * open;
                    exps[(int)VCFExpressionIndex.mouthPucker] = 0.8f * open;
                    break;
                case 1:
                    exps[(int)VCFExpressionIndex.jawOpen] = 0.7f * open;
                    exps[(int)VCFExpressionIndex.mouthFunnel] = 0.7f * open;
                    break;
                case 2:
                    exps[(int)VCFExpressionIndex.jawOpen] = open;
                    exps[(int)VCFExpressionIndex.mouthLowerDownLeft] = exps[(int)VCFExpressionIndex.mouthLowerDownRight] = 0.5f * open;
                    break;
                case 3:
                    exps[(int)VCFExpressionIndex.jawOpen] = 0.5f * open;
                    exps[(int)VCFExpressionIndex.mouthStretchLeft] = exps[(int)VCFExpressionIndex.mouthStretchRight] = 0.6f * open;
                    break;
                default:
                    exps[(int)VCFExpressionIndex.jawOpen] = 0.3f * open;
                    exps[(int)VCFExpressionIndex.mouthSmileLeft] = exps[(int)VCFExpressionIndex.mouthSmileRight] = 0.5f * open;
                    exps[(int)VCFExpressionIndex.mouthStretchLeft] = exps[(int)VCFExpressionIndex.mouthStretchRight] = 0.5f * open;
                    break;
            }
        }
    }
}
