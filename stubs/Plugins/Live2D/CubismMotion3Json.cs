// Stand-in for the Live2D Cubism SDK's motion3.json reader (plugin stand-in): LoadFrom parses a *.motion3.json
// (its Meta and its curves) and ToAnimationClip turns the curves into an engine AnimationClip.
// A curve's Segments are its first point (time, value) followed by segments, each a type and its points:
// 0 linear (1 point), 1 bezier (2 control points and the end point), 2 stepped (1 point), 3 inverse stepped
// (1 point). Parameter curves animate "Parameters/<Id>" (CubismParameter.Value), as the model object from
// CubismModel3Json.ToModel is laid out. Part opacity curves and curves of target Model (the model's opacity, eye
// blink and lip sync) would change only what the blank renderer draws, which nothing reads, and are left out; so
// the workflow and pose arguments of ToAnimationClip change nothing here.
using System;
using System.Collections.Generic;
using Live2D.Cubism.Core;
using UnityEngine;

namespace Live2D.Cubism.Framework.Json
{
    [Serializable]
    public sealed class CubismMotion3Json
    {
        public SerializableMeta Meta;
        public SerializableCurve[] Curves;

        [Serializable]
        public class SerializableMeta
        {
            /// <summary>Frames per second the motion was made at.</summary>
            public float Fps;
            /// <summary>Whether the motion repeats.</summary>
            public bool Loop;
        }

        [Serializable]
        public class SerializableCurve
        {
            /// <summary>Parameter, PartOpacity or Model.</summary>
            public string Target;
            public string Id;
            public float[] Segments;
        }

        /// <summary>
        /// Parses the text of a motion3.json; null for empty text.
        /// </summary>
        public static CubismMotion3Json LoadFrom(string motion3Json)
        {
            return JsonUtility.FromJson<CubismMotion3Json>(motion3Json);
        }

        /// <summary>
        /// A new legacy clip with one curve per parameter curve, at the motion's frame rate, looping when
        /// Meta.Loop says so and playing once otherwise.
        /// </summary>
        public AnimationClip ToAnimationClip(bool shouldImportAsOriginalWorkflow, bool shouldClearAnimationCurves, bool isCallFormModelJson, CubismPose3Json poseJson)
        {
            var clip = new AnimationClip { legacy = true };
            if (Meta != null)
            {
                if (Meta.Fps > 0f) clip.frameRate = Meta.Fps;
                clip.wrapMode = Meta.Loop ? WrapMode.Loop : WrapMode.Once;
            }
            if (Curves == null) return clip;
            foreach (SerializableCurve c in Curves)
            {
                if (c == null || string.IsNullOrEmpty(c.Id)) continue;
                if (c.Target == "Parameter")
                    clip.SetCurve("Parameters/" + c.Id, typeof(CubismParameter), "Value", new AnimationCurve(ToKeys(c.Segments)));
            }
            return clip;
        }

        /// <summary>
        /// The points of a curve as keys. A linear segment gives both ends its slope; a bezier segment gives the
        /// start the slope towards its first control point and the end the slope from its second, which is the
        /// same curve when the control points sit at a third and two thirds of the segment's time; a stepped
        /// segment holds the start value up to the end; an inverse stepped one jumps to the end value right after
        /// the start.
        /// </summary>
        internal static Keyframe[] ToKeys(float[] s)
        {
            var keys = new List<Keyframe>();
            if (s == null || s.Length < 2) return keys.ToArray();
            keys.Add(new Keyframe(s[0], s[1]));
            int i = 2;
            while (i < s.Length)
            {
                int type = (int)s[i];
                Keyframe last = keys[keys.Count - 1];
                if (type == 1 && i + 6 < s.Length)
                {
                    float c1t = s[i + 1], c1v = s[i + 2], c2t = s[i + 3], c2v = s[i + 4], t = s[i + 5], v = s[i + 6];
                    last.outTangent = Slope(last.time, last.value, c1t, c1v);
                    keys[keys.Count - 1] = last;
                    keys.Add(new Keyframe(t, v, Slope(c2t, c2v, t, v), 0f));
                    i += 7;
                }
                else if ((type == 0 || type == 2 || type == 3) && i + 2 < s.Length)
                {
                    float t = s[i + 1], v = s[i + 2];
                    if (type == 0)
                    {
                        float slope = Slope(last.time, last.value, t, v);
                        last.outTangent = slope;
                        keys[keys.Count - 1] = last;
                        keys.Add(new Keyframe(t, v, slope, 0f));
                    }
                    else if (type == 2)
                    {
                        last.outTangent = float.PositiveInfinity;
                        keys[keys.Count - 1] = last;
                        keys.Add(new Keyframe(t, v, float.PositiveInfinity, 0f));
                    }
                    else
                    {
                        float jump = Math.Min(1e-4f, (t - last.time) / 2f);
                        last.outTangent = float.PositiveInfinity;
                        keys[keys.Count - 1] = last;
                        if (jump > 0f) keys.Add(new Keyframe(last.time + jump, v, float.PositiveInfinity, 0f));
                        keys.Add(new Keyframe(t, v, 0f, 0f));
                    }
                    i += 3;
                }
                else
                {
                    break;
                }
            }
            return keys.ToArray();
        }

        static float Slope(float t0, float v0, float t1, float v1) => t1 > t0 ? (v1 - v0) / (t1 - t0) : 0f;
    }

    /// <summary>
    /// A *.pose3.json: which parts show one at a time. The stand-in's clips do not depend on it (see above), and
    /// the scripts pass none.
    /// </summary>
    [Serializable]
    public sealed class CubismPose3Json
    {
    }
}
