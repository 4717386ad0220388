// Stand-in for LibMMD's VMD motion (plugin stand-in): reads a VMD motion file's header, bone key frames and
// morph key frames (names in Shift-JIS), and samples them at a time: bones by the key frames' Bezier curves,
// morphs linearly. Camera, light, shadow and IK frames, which come after, are not read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace LibMMD.Motion
{
    internal sealed class VmdMotion
    {
        public const float FramesPerSecond = 30f;

        internal struct BoneKey
        {
            public int Frame;
            public Vector3 Translation;
            public Quaternion Rotation;
            // Bezier control points (x1, y1, x2, y2), 0..1, for the X, Y and Z translation and the rotation.
            public float[][] Curves;
        }

        internal struct MorphKey
        {
            public int Frame;
            public float Weight;
        }

        public readonly Dictionary<string, List<BoneKey>> Bones = new Dictionary<string, List<BoneKey>>();
        public readonly Dictionary<string, List<MorphKey>> Morphs = new Dictionary<string, List<MorphKey>>();
        public int LastFrame;

        public static VmdMotion Read(string path)
        {
            using (var stream = File.OpenRead(path))
            using (var reader = new BinaryReader(stream))
                return Read(reader);
        }

        static VmdMotion Read(BinaryReader r)
        {
            Encoding sjis = Encoding.GetEncoding(932);
            string magic = Encoding.ASCII.GetString(r.ReadBytes(30)).TrimEnd('\0');
            int nameLength;
            if (magic.StartsWith("Vocaloid Motion Data 0002")) nameLength = 20;
            else if (magic.StartsWith("Vocaloid Motion Data file")) nameLength = 10;
            else throw new FormatException("VMD: bad header");

            r.ReadBytes(nameLength);   // the model's name
            var motion = new VmdMotion();

            uint bones = r.ReadUInt32();
            for (uint i = 0; i < bones; i++)
            {
                string name = Text(r.ReadBytes(15), sjis);
                var key = new BoneKey
                {
                    Frame = (int)r.ReadUInt32(),
                    Translation = new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle()),
                    Rotation = new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle()),
                };
                byte[] interp = r.ReadBytes(64);
                if (interp.Length < 64) throw new EndOfStreamException();
                // The first 16 bytes hold x1 of X, Y, Z, R, then y1, x2 and y2 of each; the rest repeats them.
                key.Curves = new float[4][];
                for (int c = 0; c < 4; c++)
                    key.Curves[c] = new[] { interp[c] / 127f, interp[4 + c] / 127f, interp[8 + c] / 127f, interp[12 + c] / 127f };
                if (!motion.Bones.TryGetValue(name, out var list)) motion.Bones[name] = list = new List<BoneKey>();
                list.Add(key);
                motion.LastFrame = Math.Max(motion.LastFrame, key.Frame);
            }

            // Old files may end after the bone frames.
            uint morphs = r.BaseStream.Position + 4 <= r.BaseStream.Length ? r.ReadUInt32() : 0;
            for (uint i = 0; i < morphs; i++)
            {
                string name = Text(r.ReadBytes(15), sjis);
                var key = new MorphKey { Frame = (int)r.ReadUInt32(), Weight = r.ReadSingle() };
                if (!motion.Morphs.TryGetValue(name, out var list)) motion.Morphs[name] = list = new List<MorphKey>();
                list.Add(key);
                motion.LastFrame = Math.Max(motion.LastFrame, key.Frame);
            }

            foreach (var list in motion.Bones.Values) list.Sort((a, b) => a.Frame.CompareTo(b.Frame));
            foreach (var list in motion.Morphs.Values) list.Sort((a, b) => a.Frame.CompareTo(b.Frame));
            return motion;
        }

        // A fixed-size name field: the text up to the first NUL.
        static string Text(byte[] b, Encoding encoding)
        {
            int n = Array.IndexOf(b, (byte)0);
            return encoding.GetString(b, 0, n < 0 ? b.Length : n);
        }

        /// <summary>The pose of a bone at a frame (fractions allowed): translation from its rest position and
        /// rotation; false when the motion has no frames for the bone.</summary>
        public bool SampleBone(string name, float frame, out Vector3 translation, out Quaternion rotation)
        {
            translation = Vector3.zero;
            rotation = Quaternion.identity;
            if (!Bones.TryGetValue(name, out var keys) || keys.Count == 0) return false;
            int next = keys.FindIndex(k => k.Frame > frame);
            if (next == 0 || next < 0)
            {
                BoneKey k = next == 0 ? keys[0] : keys[keys.Count - 1];
                translation = k.Translation;
                rotation = k.Rotation;
                return true;
            }
            BoneKey a = keys[next - 1], b = keys[next];
            float t = (frame - a.Frame) / (b.Frame - a.Frame);
            translation = new Vector3(
                Mathf.LerpUnclamped(a.Translation.x, b.Translation.x, Bezier(b.Curves[0], t)),
                Mathf.LerpUnclamped(a.Translation.y, b.Translation.y, Bezier(b.Curves[1], t)),
                Mathf.LerpUnclamped(a.Translation.z, b.Translation.z, Bezier(b.Curves[2], t)));
            rotation = Quaternion.Slerp(a.Rotation, b.Rotation, Bezier(b.Curves[3], t));
            return true;
        }

        /// <summary>The weight of a morph at a frame; false when the motion has no frames for the morph.</summary>
        public bool SampleMorph(string name, float frame, out float weight)
        {
            weight = 0f;
            if (!Morphs.TryGetValue(name, out var keys) || keys.Count == 0) return false;
            int next = keys.FindIndex(k => k.Frame > frame);
            if (next == 0 || next < 0)
            {
                weight = (next == 0 ? keys[0] : keys[keys.Count - 1]).Weight;
                return true;
            }
            MorphKey a = keys[next - 1], b = keys[next];
            weight = Mathf.Lerp(a.Weight, b.Weight, (frame - a.Frame) / (b.Frame - a.Frame));
            return true;
        }

        // The curve through (0,0), (x1,y1), (x2,y2), (1,1): the y at which its x is t (found by bisection).
        static float Bezier(float[] c, float t)
        {
            float lo = 0f, hi = 1f, s = t;
            for (int i = 0; i < 16; i++)
            {
                s = (lo + hi) * 0.5f;
                if (Cubic(c[0], c[2], s) < t) lo = s; else hi = s;
            }
            return Cubic(c[1], c[3], s);
        }

        static float Cubic(float p1, float p2, float s)
        {
            float u = 1f - s;
            return 3f * u * u * s * p1 + 3f * u * s * s * p2 + s * s * s;
        }
    }
}
