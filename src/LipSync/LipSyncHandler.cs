using PelsaNia;
using UnityEngine;

namespace LipSync
{
    /// <summary>
    /// Lip sync: the mouth follows the voice. The voice comes from the microphone (AudioType.Mic, the first
    /// microphone device) or from an audio clip played on the drive's processor (AudioType.Audio). Each frame
    /// OverrideExpression measures the latest chunk of it: how loud it is gives the volume scale (0 for silence,
    /// 1 for a voice), and while the drive is on (m_DriveEnable) the mouth expressions (jawForward to
    /// mouthUpperUpRight) of the face are replaced by the drive's: FastApi (FastApiInterface) or the Oculus-style
    /// visemes (m_VisemeStoreOVR, the masked expressions of the viseme the voice sounds like).
    /// </summary>
    public class LipSyncHandler : MonoBehaviour
    {
        public enum DriveType { Oculus, FastApi }
        public enum AudioType { Mic, Audio }
        public enum DataLen { dataLen_512, dataLen_1024 }

        static LipSyncHandler s_instance;

        public static LipSyncHandler GetInstance()
        {
            if (s_instance == null)
            {
                s_instance = FindObjectOfType<LipSyncHandler>();
            }
            return s_instance;
        }

        const int MOUTH_FIRST = (int)VCFExpressionIndex.jawForward;
        const int MOUTH_LAST = (int)VCFExpressionIndex.mouthUpperUpRight;
        /// <summary>A voice at this level (RMS, after denoising) or louder moves the mouth fully.</summary>
        const float FULL_VOLUME = 0.01f;

        public bool m_DebugMode;
        public bool m_DriveEnable;
        public DriveType m_DriveType = DriveType.FastApi;
        public AudioType m_AudioType = AudioType.Mic;
        /// <summary>
        /// The audio sources of the drives: 0 Oculus microphone, 1 Oculus audio, 2 FastApi microphone, 3 FastApi
        /// audio. Made as children at Awake when the scene gives none.
        /// </summary>
        public GameObject[] m_Processor;
        public int m_FastApi_DSPBufferSize;
        public VismeStore m_VisemeStoreOVR;
        public bool[] m_ExpMaskOVR;

        string m_mic_device;
        AudioClip m_mic_clip;
        float[] m_chunk = new float[1024];

        void Awake()
        {
            if (m_Processor == null || m_Processor.Length < 4)
            {
                string[] names = { "Oculus_Mic", "Oculus_Audio", "FastApi_Mic", "FastApi_Audio" };
                m_Processor = new GameObject[names.Length];
                for (int i = 0; i < names.Length; i++)
                {
                    m_Processor[i] = new GameObject(names[i]);
                    m_Processor[i].transform.SetParent(transform);
                    m_Processor[i].AddComponent<AudioSource>().playOnAwake = false;
                }
            }
            m_ExpMaskOVR = new bool[(int)VCFExpressionIndex.ARKit_EXPRESSION_COUNT + 1];
            for (int i = MOUTH_FIRST; i <= MOUTH_LAST; i++)
            {
                m_ExpMaskOVR[i] = true;
            }
            m_VisemeStoreOVR = new VismeStore
            {
                vismes = new VismeInfo[] {
                    Viseme("sil"),
                    Viseme("PP", VCFExpressionIndex.mouthClose, 0.3f, VCFExpressionIndex.mouthPressLeft, 0.5f, VCFExpressionIndex.mouthPressRight, 0.5f),
                    Viseme("FF", VCFExpressionIndex.jawOpen, 0.1f, VCFExpressionIndex.mouthRollLower, 0.6f, VCFExpressionIndex.mouthUpperUpLeft, 0.3f, VCFExpressionIndex.mouthUpperUpRight, 0.3f),
                    Viseme("TH", VCFExpressionIndex.jawOpen, 0.2f, VCFExpressionIndex.tongueOut, 0.4f),
                    Viseme("DD", VCFExpressionIndex.jawOpen, 0.25f, VCFExpressionIndex.mouthStretchLeft, 0.2f, VCFExpressionIndex.mouthStretchRight, 0.2f),
                    Viseme("kk", VCFExpressionIndex.jawOpen, 0.3f, VCFExpressionIndex.mouthStretchLeft, 0.3f, VCFExpressionIndex.mouthStretchRight, 0.3f),
                    Viseme("CH", VCFExpressionIndex.jawOpen, 0.2f, VCFExpressionIndex.mouthFunnel, 0.5f),
                    Viseme("SS", VCFExpressionIndex.jawOpen, 0.1f, VCFExpressionIndex.mouthSmileLeft, 0.3f, VCFExpressionIndex.mouthSmileRight, 0.3f),
                    Viseme("nn", VCFExpressionIndex.jawOpen, 0.15f),
                    Viseme("RR", VCFExpressionIndex.jawOpen, 0.2f, VCFExpressionIndex.mouthFunnel, 0.3f),
                    Viseme("aa", VCFExpressionIndex.jawOpen, 1f, VCFExpressionIndex.mouthLowerDownLeft, 0.5f, VCFExpressionIndex.mouthLowerDownRight, 0.5f),
                    Viseme("E", VCFExpressionIndex.jawOpen, 0.5f, VCFExpressionIndex.mouthStretchLeft, 0.6f, VCFExpressionIndex.mouthStretchRight, 0.6f),
                    Viseme("ih", VCFExpressionIndex.jawOpen, 0.3f, VCFExpressionIndex.mouthSmileLeft, 0.5f, VCFExpressionIndex.mouthSmileRight, 0.5f),
                    Viseme("oh", VCFExpressionIndex.jawOpen, 0.7f, VCFExpressionIndex.mouthFunnel, 0.7f),
                    Viseme("ou", VCFExpressionIndex.jawOpen, 0.3f, VCFExpressionIndex.mouthPucker, 0.8f),
                }
            };
        }

        static VismeInfo Viseme(string name, params object[] values)
        {
            VismeInfo v = new VismeInfo { name = name, exp = new float[(int)VCFExpressionIndex.ARKit_EXPRESSION_COUNT + 1] };
            for (int i = 0; i + 1 < values.Length; i += 2)
            {
                v.exp[(int)(VCFExpressionIndex)values[i]] = (float)values[i + 1];
            }
            return v;
        }

        /// <summary>
        /// The DSP buffer the FastApi drive works with: 40 ms of its 16 kHz audio.
        /// </summary>
        public void ResetDspBufferSize()
        {
            m_FastApi_DSPBufferSize = FastApiInterface.SAMPLE_RATE * 40 / 1000;
        }

        public void UpdateConfig(bool is2D)
        {
            FastApiInterface.GetInstance().SetParam(is2D);
        }

        AudioSource CurrentSource
        {
            get { return m_Processor[(int)m_DriveType * 2 + (int)m_AudioType].GetComponent<AudioSource>(); }
        }

        /// <summary>
        /// The latest chunk of the voice, FastApiInterface's push length long; silence when there is no voice.
        /// </summary>
        float[] ReadChunk()
        {
            int len = FastApiInterface.GetInstance().PushDataLen;
            if (m_chunk.Length != len)
            {
                m_chunk = new float[len];
            }
            System.Array.Clear(m_chunk, 0, len);
            if (m_AudioType == AudioType.Audio)
            {
                CurrentSource.GetOutputData(m_chunk, 0);
                return m_chunk;
            }
            if (m_mic_clip == null)
            {
                if (Microphone.devices.Length == 0)
                {
                    return m_chunk;
                }
                m_mic_device = Microphone.devices[0];
                m_mic_clip = Microphone.Start(m_mic_device, true, 1, FastApiInterface.SAMPLE_RATE);
                if (m_mic_clip == null)
                {
                    return m_chunk;
                }
            }
            int pos = Microphone.GetPosition(m_mic_device) - len;
            if (pos < 0)
            {
                pos += m_mic_clip.samples;
            }
            m_mic_clip.GetData(m_chunk, pos);
            return m_chunk;
        }

        public void OverrideExpression(KsFaceInfo cur_face, KsFaceInfo last_face, ref float volume_too_small_scale)
        {
            float[] chunk = ReadChunk();
            FastApiInterface fastApi = FastApiInterface.GetInstance();
            fastApi.PushData(chunk);
            float level = fastApi.Level;
            volume_too_small_scale = Mathf.Lerp(volume_too_small_scale, Mathf.Clamp01(level / FULL_VOLUME), 0.3f);

            if (!m_DriveEnable)
            {
                return;
            }
            float[] exps;
            bool[] mask;
            if (m_DriveType == DriveType.FastApi)
            {
                exps = fastApi.GetExpressions();
                mask = null;
            }
            else
            {
                float open = FastApiInterface.OpenFromLevel(level);
                int viseme = open <= 0f ? 0 : new int[] { 14, 13, 10, 11, 12 }[FastApiInterface.Vowel(FastApiInterface.Pitch(chunk))];
                exps = new float[cur_face.expressions.Length];
                float[] template = m_VisemeStoreOVR.vismes[viseme].exp;
                for (int i = 0; i < exps.Length; i++)
                {
                    exps[i] = template[i] * open;
                }
                mask = m_ExpMaskOVR;
            }
            for (int i = MOUTH_FIRST; i <= MOUTH_LAST; i++)
            {
                if (mask == null || mask[i])
                {
                    cur_face.expressions[i] = exps[i];
                }
            }
        }

        /// <summary>
        /// Keeps every expression within 0..1 after the voice has changed them.
        /// </summary>
        public void OverrideExpressionPostProcess(float[] expressions)
        {
            for (int i = 0; i < expressions.Length; i++)
            {
                expressions[i] = Mathf.Clamp01(expressions[i]);
            }
        }

        void OnDestroy()
        {
            if (m_mic_clip != null)
            {
                Microphone.End(m_mic_device);
            }
        }
    }
}
