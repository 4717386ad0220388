// Stand-in for Unity's audio (engine stand-in): AudioClip holds float samples (WAV files decode for real),
// AudioSource keeps play state with time advancing on the game clock, Microphone records from a WAV file named
// by the MIC_WAV environment variable (device "stand-in"), or has no devices.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Holds clip audio as one interleaved float array, indexed modulo its length by GetData,
    /// SetData and GetOutputData. AudioSource works out its playhead from an offset plus game time
    /// since the last Seek, and when isPlaying is read after a non-looping clip has run out, it
    /// resets itself to stopped at time zero. Microphone fills its whole clip at Start and reports
    /// a record position from real time since then.
    /// </summary>
    public enum AudioType { UNKNOWN = 0, WAV = 20 }

    public sealed class AudioClip : Object
    {
        float[] m_Data = new float[0];
        AudioClip() { }
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, m_Data = new float[lengthSamples * channels] };
        }
        // Reads interleaved samples from offsetSamples on; a looping clip wraps round its end, as Unity does.
        public bool GetData(float[] data, int offsetSamples)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            if (m_Data.Length == 0) return false;
            int start = Math.Max(0, offsetSamples) * channels;
            for (int i = 0; i < data.Length; i++) data[i] = m_Data[(start + i) % m_Data.Length];
            return true;
        }
        public bool SetData(float[] data, int offsetSamples)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            if (m_Data.Length == 0) return false;
            int start = Math.Max(0, offsetSamples) * channels;
            for (int i = 0; i < data.Length; i++) m_Data[(start + i) % m_Data.Length] = data[i];
            return true;
        }

        // RIFF/WAVE with PCM 8/16/24/32-bit or IEEE float 32-bit samples.
        internal static AudioClip FromWav(byte[] bytes, string name)
        {
            using (var r = new BinaryReader(new MemoryStream(bytes)))
            {
                if (bytes.Length < 12 || Encoding.ASCII.GetString(r.ReadBytes(4)) != "RIFF") return null;
                r.ReadInt32();
                if (Encoding.ASCII.GetString(r.ReadBytes(4)) != "WAVE") return null;
                int fmt = 0, ch = 0, rate = 0, bits = 0;
                byte[] data = null;
                while (r.BaseStream.Position + 8 <= r.BaseStream.Length)
                {
                    string id = Encoding.ASCII.GetString(r.ReadBytes(4));
                    int size = r.ReadInt32();
                    long next = r.BaseStream.Position + size + (size & 1);
                    if (id == "fmt ")
                    {
                        fmt = r.ReadInt16(); ch = r.ReadInt16(); rate = r.ReadInt32(); r.ReadInt32(); r.ReadInt16(); bits = r.ReadInt16();
                        if (fmt == 0xFFFE && size >= 26) { r.ReadInt16(); r.ReadInt16(); r.ReadInt32(); fmt = r.ReadInt16(); }
                    }
                    else if (id == "data") data = r.ReadBytes((int)Math.Min(size, r.BaseStream.Length - r.BaseStream.Position));
                    if (next > r.BaseStream.Length) break;
                    r.BaseStream.Position = next;
                }
                if (data == null || ch <= 0 || rate <= 0 || (fmt != 1 && fmt != 3)) return null;
                int bps = bits / 8;
                if (bps <= 0) return null;
                int count = data.Length / bps;
                var f = new float[count - count % ch];
                for (int i = 0; i < f.Length; i++)
                {
                    int o = i * bps;
                    if (fmt == 3 && bits == 32) f[i] = BitConverter.ToSingle(data, o);
                    else if (bits == 8) f[i] = (data[o] - 128) / 128f;
                    else if (bits == 16) f[i] = BitConverter.ToInt16(data, o) / 32768f;
                    else if (bits == 24) f[i] = ((data[o] << 8 | data[o + 1] << 16 | data[o + 2] << 24) >> 8) / 8388608f;
                    else if (bits == 32) f[i] = BitConverter.ToInt32(data, o) / 2147483648f;
                    else return null;
                }
                if (f.Length == 0) return null;
                AudioClip clip = Create(name, f.Length / ch, ch, rate, false);
                clip.m_Data = f;
                return clip;
            }
        }
        internal float[] RawData => m_Data;
    }

    public class AudioBehaviour : Behaviour { }

    public sealed class AudioSource : AudioBehaviour
    {
        AudioClip m_Clip;
        bool m_Playing;
        float m_StartGameTime, m_Offset;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public AudioClip clip { get => m_Clip; set { if (m_Clip == value) return; Stop(); m_Clip = value; } }

        float Elapsed => m_Offset + (!m_Playing ? 0f : Time.time - m_StartGameTime);
        void Seek(float t) { m_Offset = t; m_StartGameTime = Time.time; }

        public bool isPlaying
        {
            get
            {
                if (!m_Playing || m_Clip == null) return false;
                if (!loop && Elapsed >= m_Clip.length) { m_Playing = false; m_Offset = 0f; return false; }
                return true;
            }
        }
        public float time
        {
            get
            {
                if (m_Clip == null || m_Clip.length <= 0f) return 0f;
                if (!isPlaying) return m_Offset;
                float t = Elapsed;
                return loop ? t % m_Clip.length : Mathf.Min(t, m_Clip.length);
            }
            set { if (m_Clip == null) return; Seek(Mathf.Clamp(value, 0f, m_Clip.length)); }
        }

        public void Play()
        {
            if (m_Clip == null) return;
            float start = m_Playing ? 0f : m_Offset;
            m_Playing = true;
            Seek(start);
        }
        public void Stop() { m_Playing = false; m_Offset = 0f; }
        /// <summary>
        /// Unity reports the source's current output, but this stub copies raw clip samples of one
        /// channel (clamped to the last one): the block that ends at the playhead, with zeros for
        /// positions before the clip's start. For example, at 44100 Hz, time 0.5 s and 1024
        /// samples, it copies clip frames 21026 to 22049.
        /// </summary>
        public void GetOutputData(float[] samples, int channel)
        {
            Array.Clear(samples, 0, samples.Length);
            if (!isPlaying) return;
            int ch = m_Clip.channels, pos = (int)(time * m_Clip.frequency) - samples.Length;
            float[] raw = m_Clip.RawData;
            for (int i = 0; i < samples.Length; i++)
            {
                int s = pos + i;
                if (s < 0) continue;
                samples[i] = raw[(s * ch + Math.Min(channel, ch - 1)) % raw.Length];
            }
        }
    }

    public static class Microphone
    {
        const string Device = "stand-in";
        static AudioClip s_Clip;
        static bool s_Loop;
        static float s_Start;

        static string WavPath { get { string p = Environment.GetEnvironmentVariable("MIC_WAV"); return string.IsNullOrEmpty(p) ? null : p; } }
        public static string[] devices => WavPath != null ? new[] { Device } : new string[0];

        static bool Known(string deviceName) => WavPath != null && (string.IsNullOrEmpty(deviceName) || deviceName == Device);

        // The clip is filled at once from the WAV (mixed to mono, resampled, repeated to fill), silence if it cannot be read;
        // the record head moves with real time.
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            if (!Known(deviceName)) return null;
            if (frequency <= 0) frequency = 44100;
            AudioClip clip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
            AudioClip src = null;
            try { src = AudioClip.FromWav(File.ReadAllBytes(WavPath), "mic"); }
            catch (Exception e) { Debug.LogWarning("Microphone stand-in cannot read " + WavPath + ": " + e.Message); }
            if (src != null)
            {
                float[] raw = src.RawData, dst = new float[clip.samples];
                int ch = src.channels;
                for (int i = 0; i < dst.Length; i++)
                {
                    int s = (int)((long)i * src.frequency / frequency) % src.samples;
                    float sum = 0f; for (int c = 0; c < ch; c++) sum += raw[s * ch + c];
                    dst[i] = sum / ch;
                }
                clip.SetData(dst, 0);
            }
            s_Clip = clip; s_Loop = loop; s_Start = Time.realtimeSinceStartup;
            return clip;
        }
        public static int GetPosition(string deviceName)
        {
            if (s_Clip == null || !Known(deviceName)) return 0;
            long pos = (long)((Time.realtimeSinceStartup - s_Start) * s_Clip.frequency);
            return (int)(s_Loop ? pos % s_Clip.samples : Math.Min(pos, s_Clip.samples));
        }
        public static void End(string deviceName) { if (Known(deviceName)) s_Clip = null; }
    }
}
