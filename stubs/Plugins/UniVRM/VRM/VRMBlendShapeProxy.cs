// Stand-in for UniVRM's VRMBlendShapeProxy (plugin stand-in): holds a value (0..1) per clip of the model's
// BlendShapeAvatar and writes the clips' bindings into the blend-shape weights of the model's skinned meshes.
// Material values of the clips are not applied: the engine stand-in's renderer is blank.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace VRM
{
    public class VRMBlendShapeProxy : MonoBehaviour
    {
        public BlendShapeAvatar BlendShapeAvatar;

        readonly Dictionary<BlendShapeKey, float> m_Values = new Dictionary<BlendShapeKey, float>();

        /// <summary>The current value of every clip, in clip order (0 for a clip never set).</summary>
        public IEnumerable<KeyValuePair<BlendShapeKey, float>> GetValues()
        {
            var result = new List<KeyValuePair<BlendShapeKey, float>>();
            var seen = new HashSet<BlendShapeKey>();
            foreach (BlendShapeClip clip in Clips())
            {
                BlendShapeKey key = clip.Key;
                if (!seen.Add(key)) continue;
                m_Values.TryGetValue(key, out float v);
                result.Add(new KeyValuePair<BlendShapeKey, float>(key, v));
            }
            return result;
        }

        /// <summary>
        /// Sets the given clips' values, then writes every bound shape: the sum over the clips of value × binding
        /// weight. Keys that name no clip of the model are ignored.
        /// </summary>
        public void SetValues(IEnumerable<KeyValuePair<BlendShapeKey, float>> values)
        {
            var known = new HashSet<BlendShapeKey>(Clips().Select(c => c.Key));
            foreach (var kv in values)
                if (known.Contains(kv.Key)) m_Values[kv.Key] = kv.Value;
            Apply();
        }

        IEnumerable<BlendShapeClip> Clips() =>
            BlendShapeAvatar != null ? BlendShapeAvatar.Clips.Where(c => c != null) : Enumerable.Empty<BlendShapeClip>();

        void Apply()
        {
            var weights = new Dictionary<(SkinnedMeshRenderer, int), float>();
            foreach (BlendShapeClip clip in Clips())
            {
                m_Values.TryGetValue(clip.Key, out float value);
                if (clip.IsBinary) value = value > 0.5f ? 1f : 0f;
                foreach (BlendShapeBinding b in clip.Values)
                {
                    Transform t = transform.Find(b.RelativePath ?? "");
                    SkinnedMeshRenderer r = t != null ? t.GetComponent<SkinnedMeshRenderer>() : null;
                    if (r == null) continue;
                    weights.TryGetValue((r, b.Index), out float w);
                    weights[(r, b.Index)] = w + value * b.Weight;
                }
            }
            foreach (var kv in weights) kv.Key.Item1.SetBlendShapeWeight(kv.Key.Item2, kv.Value);
        }
    }
}
