// Stand-in for Unity's animation (engine stand-in): Animation, AnimationClip, Animator, Avatar and the humanoid
// description, and the Playables graph. Plain state with time on the game clock; no curves are applied to objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Keeps animation state as plain values: a clip takes its length from the last key of its
    /// curves, and Animation plays one named state at a time and works out from the game clock and
    /// wrap mode, when asked, whether that state has ended. Animator finds bones through the
    /// avatar's human description, and Playables graphs and handles carry only a validity flag
    /// shared through GraphData.
    /// </summary>
    public enum WrapMode { Default = 0, Once = 1, Loop = 2 }

    public class Motion : Object { }

    public sealed class AnimationClip : Motion
    {
        readonly List<(string path, Type type, string property, AnimationCurve curve)> m_Curves = new List<(string, Type, string, AnimationCurve)>();
        float m_Length;
        public AnimationClip() { name = ""; }
        public float length => m_Length;
        public float frameRate { get; set; } = 60f;
        public WrapMode wrapMode { get; set; } = WrapMode.Default;
        public bool legacy { get; set; }
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            m_Curves.RemoveAll(c => c.path == relativePath && c.type == type && c.property == propertyName);
            if (curve != null) m_Curves.Add((relativePath, type, propertyName, curve));
            m_Length = 0f;
            foreach (var c in m_Curves) if (c.curve.length > 0) m_Length = Math.Max(m_Length, c.curve[c.curve.length - 1].time);
        }
    }

    public sealed class AnimationState
    {
        internal AnimationState(AnimationClip clip, string name) { this.clip = clip; this.name = name; }
        public AnimationClip clip { get; }
        public string name { get; }
    }

    public sealed class Animation : Behaviour, IEnumerable<AnimationState>
    {
        readonly List<AnimationState> m_States = new List<AnimationState>();
        AnimationState m_Playing;
        float m_StartTime;
        public AnimationClip clip { get; set; }
        public WrapMode wrapMode { get; set; } = WrapMode.Default;
        public AnimationState this[string name] => m_States.FirstOrDefault(s => s.name == name);
        public IEnumerator<AnimationState> GetEnumerator() => m_States.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) return;
            m_States.RemoveAll(s => s.name == newName);
            m_States.Add(new AnimationState(clip, newName));
        }

        // Plays the default clip; a clip that is not added as a state is looked up by its name, as in Unity.
        public bool Play()
        {
            if (clip == null) return false;
            return Play(m_States.FirstOrDefault(s => s.clip == clip)?.name ?? clip.name);
        }
        public bool Play(string animation)
        {
            AnimationState st = this[animation];
            if (st == null) return false;
            m_Playing = st; m_StartTime = Time.time;
            return true;
        }
        public bool IsPlaying(string name) => isPlaying && m_Playing.name == name;
        WrapMode Mode(AnimationState st) => st.clip.wrapMode != WrapMode.Default ? st.clip.wrapMode : wrapMode;
        public bool isPlaying
        {
            get
            {
                if (m_Playing == null || !enabled) return false;
                WrapMode m = Mode(m_Playing);
                if (m == WrapMode.Loop) return true;
                if (Time.time - m_StartTime >= m_Playing.clip.length) { m_Playing = null; return false; }
                return true;
            }
        }
        public void Stop() { m_Playing = null; }
    }

    /// <summary>
    /// Only the two eye bones are declared, with the numbers Unity gives them; Unity's enum also
    /// lists every other body bone.
    /// </summary>
    public enum HumanBodyBones { LeftEye = 21, RightEye = 22 }

    [Serializable]
    public struct HumanBone
    {
        string m_BoneName, m_HumanName;
        public string boneName { get => m_BoneName; set => m_BoneName = value; }
        public string humanName { get => m_HumanName; set => m_HumanName = value; }
    }

    [Serializable]
    public struct HumanDescription
    {
        public HumanBone[] human;
    }

    public sealed class Avatar : Object
    {
        Avatar() { }
        public bool isHuman => human != null && human.Length > 0;
        HumanBone[] human;
        public HumanDescription humanDescription => new HumanDescription { human = (HumanBone[])(human ?? new HumanBone[0]).Clone() };
        internal static Avatar Build(GameObject root, HumanDescription description) =>
            new Avatar { human = description.human ?? new HumanBone[0], name = root != null ? root.name : "" };
    }

    public static class AvatarBuilder
    {
        public static Avatar BuildHumanAvatar(GameObject go, HumanDescription humanDescription) => Avatar.Build(go, humanDescription);
    }

    public sealed class Animator : Behaviour
    {
        public bool applyRootMotion { get; set; }
        public Avatar avatar { get; set; }

        // Finds the bone named for this human bone in the avatar's description, under this object.
        public Transform GetBoneTransform(HumanBodyBones humanBoneId)
        {
            if (avatar == null || !avatar.isHuman) return null;
            string want = humanBoneId.ToString();
            foreach (HumanBone hb in avatar.humanDescription.human)
                if ((hb.humanName ?? "").Replace(" ", "") == want)
                    return GetComponentsInChildren<Transform>(true).FirstOrDefault(t => t.name == hb.boneName);
            return null;
        }
    }
}

namespace UnityEngine.Playables
{
    public interface IPlayable { PlayableHandle GetHandle(); }
    public interface IPlayableOutput { PlayableOutputHandle GetHandle(); }

    public struct PlayableHandle
    {
        internal PlayableNode m_Node;
        public bool IsValid() => m_Node != null && m_Node.Graph.IsValid();
    }
    public struct PlayableOutputHandle
    {
        internal OutputNode m_Node;
    }

    internal sealed class GraphData { public bool Valid = true; }
    internal class PlayableNode { public PlayableGraph Graph; public AnimationClip Clip; }
    internal class OutputNode { public PlayableGraph Graph; }

    // A graph only knows whether it is still valid: nothing is evaluated.
    public struct PlayableGraph
    {
        internal GraphData m_Data;
        public static PlayableGraph Create() => new PlayableGraph { m_Data = new GraphData() };
        public bool IsValid() => m_Data != null && m_Data.Valid;
        void Check() { if (!IsValid()) throw new InvalidOperationException("the graph is destroyed or was never created"); }
        public void Play() { Check(); }
        public void Stop() { Check(); }
        public void Destroy() { Check(); m_Data.Valid = false; }
        internal PlayableNode AddPlayable(AnimationClip clip) { Check(); return new PlayableNode { Graph = this, Clip = clip }; }
        internal OutputNode AddOutput() { Check(); return new OutputNode { Graph = this }; }
    }

    public static class PlayableExtensions
    {
        public static bool IsValid<U>(this U playable) where U : struct, IPlayable => playable.GetHandle().IsValid();
    }

    public static class PlayableOutputExtensions
    {
        /// <summary>
        /// The value is never connected: this stub only checks that the output's graph is still
        /// valid, while Unity makes the given playable the output's source.
        /// </summary>
        public static void SetSourcePlayable<U, V>(this U output, V value) where U : struct, IPlayableOutput where V : struct, IPlayable
        {
            OutputNode o = output.GetHandle().m_Node;
            if (o == null || !o.Graph.IsValid()) throw new InvalidOperationException("the output's graph is destroyed or was never created");
        }
    }
}

namespace UnityEngine.Animations
{
    using UnityEngine.Playables;

    public struct AnimationClipPlayable : IPlayable
    {
        PlayableHandle m_Handle;
        public PlayableHandle GetHandle() => m_Handle;
        public static AnimationClipPlayable Create(PlayableGraph graph, AnimationClip clip) =>
            new AnimationClipPlayable { m_Handle = new PlayableHandle { m_Node = graph.AddPlayable(clip) } };
        public AnimationClip GetAnimationClip() => m_Handle.m_Node?.Clip;
    }

    public struct AnimationPlayableOutput : IPlayableOutput
    {
        PlayableOutputHandle m_Handle;
        public PlayableOutputHandle GetHandle() => m_Handle;
        /// <summary>
        /// The name and target are ignored here, whereas Unity binds the output to the given
        /// Animator; the new output only remembers its graph.
        /// </summary>
        public static AnimationPlayableOutput Create(PlayableGraph graph, string name, Animator target) =>
            new AnimationPlayableOutput { m_Handle = new PlayableOutputHandle { m_Node = graph.AddOutput() } };
    }
}
