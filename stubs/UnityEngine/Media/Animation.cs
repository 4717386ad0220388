// Stand-in for Unity's animation (engine stand-in): Animation, AnimationClip, Animator, Avatar and the humanoid
// description, and the Playables graph. Plain state with time on the game clock; no curves are applied to objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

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
        public bool empty => m_Curves.Count == 0;
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            m_Curves.RemoveAll(c => c.path == relativePath && c.type == type && c.property == propertyName);
            if (curve != null) m_Curves.Add((relativePath, type, propertyName, curve));
            m_Length = 0f;
            foreach (var c in m_Curves) if (c.curve.length > 0) m_Length = Math.Max(m_Length, c.curve[c.curve.length - 1].time);
        }
        public void ClearCurves() { m_Curves.Clear(); m_Length = 0f; }
    }

    public sealed class AnimationState
    {
        internal AnimationState(AnimationClip clip, string name) { this.clip = clip; this.name = name; }
        public AnimationClip clip { get; }
        public string name { get; }
        public float speed { get; set; } = 1f;
        public WrapMode wrapMode { get; set; } = WrapMode.Default;
        public float length => clip.length;
    }

    public sealed class Animation : Behaviour, IEnumerable<AnimationState>
    {
        readonly List<AnimationState> m_States = new List<AnimationState>();
        AnimationState m_Playing;
        float m_StartTime;
        public AnimationClip clip { get; set; }
        public WrapMode wrapMode { get; set; } = WrapMode.Default;
        public bool playAutomatically { get; set; } = true;
        public int GetClipCount() => m_States.Count;
        public AnimationState this[string name] => m_States.FirstOrDefault(s => s.name == name);
        public IEnumerator<AnimationState> GetEnumerator() => m_States.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) { Debug.LogError("AddClip: clip is null"); return; }
            m_States.RemoveAll(s => s.name == newName);
            m_States.Add(new AnimationState(clip, newName));
        }
        public void RemoveClip(string clipName) { m_States.RemoveAll(s => s.name == clipName); if (m_Playing?.name == clipName) m_Playing = null; }

        // Plays the default clip; a clip that is not added as a state is looked up by its name, as in Unity.
        public bool Play()
        {
            if (clip == null) return false;
            return Play(m_States.FirstOrDefault(s => s.clip == clip)?.name ?? clip.name);
        }
        public bool Play(string animation)
        {
            AnimationState st = this[animation];
            if (st == null) { Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
            m_Playing = st; m_StartTime = Time.time;
            return true;
        }
        public bool IsPlaying(string name) => isPlaying && m_Playing.name == name;
        WrapMode Mode(AnimationState st) => st.wrapMode != WrapMode.Default ? st.wrapMode : st.clip.wrapMode != WrapMode.Default ? st.clip.wrapMode : wrapMode;
        public bool isPlaying
        {
            get
            {
                if (m_Playing == null || !enabled) return false;
                WrapMode m = Mode(m_Playing);
                if (m == WrapMode.Loop || m == WrapMode.PingPong || m == WrapMode.ClampForever) return true;
                if ((Time.time - m_StartTime) * m_Playing.speed >= m_Playing.clip.length) { m_Playing = null; return false; }
                return true;
            }
        }
        public void Stop() { m_Playing = null; }
        public void Stop(string name) { if (m_Playing?.name == name) m_Playing = null; }
    }

    public enum HumanBodyBones
    {
        Hips = 0, LeftUpperLeg = 1, RightUpperLeg = 2, LeftLowerLeg = 3, RightLowerLeg = 4, LeftFoot = 5, RightFoot = 6, Spine = 7, Chest = 8,
        Neck = 9, Head = 10, LeftShoulder = 11, RightShoulder = 12, LeftUpperArm = 13, RightUpperArm = 14, LeftLowerArm = 15, RightLowerArm = 16,
        LeftHand = 17, RightHand = 18, LeftToes = 19, RightToes = 20, LeftEye = 21, RightEye = 22, Jaw = 23, UpperChest = 54, LastBone = 55
    }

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
        public bool isValid { get; private set; }
        public bool isHuman => human != null && human.Length > 0;
        HumanBone[] human;
        public HumanDescription humanDescription => new HumanDescription { human = (HumanBone[])(human ?? new HumanBone[0]).Clone() };
        internal static Avatar Build(GameObject root, HumanDescription description) =>
            new Avatar { isValid = true, human = description.human ?? new HumanBone[0], name = root != null ? root.name : "" };
    }

    public static class AvatarBuilder
    {
        public static Avatar BuildHumanAvatar(GameObject go, HumanDescription humanDescription) => Avatar.Build(go, humanDescription);
    }

    public sealed class Animator : Behaviour
    {
        public bool applyRootMotion { get; set; }
        public Avatar avatar { get; set; }
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;
        public bool isHuman => avatar != null && avatar.isHuman;

        // Finds the bone named for this human bone in the avatar's description, under this object.
        public Transform GetBoneTransform(HumanBodyBones humanBoneId)
        {
            if (avatar == null || !avatar.isHuman) return null;
            if (humanBoneId < 0 || humanBoneId >= HumanBodyBones.LastBone) throw new IndexOutOfRangeException("humanBoneId");
            string want = humanBoneId.ToString();
            foreach (HumanBone hb in avatar.humanDescription.human)
                if ((hb.humanName ?? "").Replace(" ", "") == want)
                    return GetComponentsInChildren<Transform>(true).FirstOrDefault(t => t.name == hb.boneName);
            return null;
        }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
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
        public bool IsValid() => m_Node != null && m_Node.Graph.IsValid();
    }

    internal sealed class GraphData { public bool Valid = true, Playing; public string Name; public readonly List<object> Nodes = new List<object>(); }
    internal class PlayableNode { public PlayableGraph Graph; public AnimationClip Clip; }
    internal class OutputNode { public PlayableGraph Graph; public string Name; public Object Target; public PlayableNode Source; }

    public struct PlayableGraph
    {
        internal GraphData m_Data;
        public static PlayableGraph Create() => Create(null);
        public static PlayableGraph Create(string name) => new PlayableGraph { m_Data = new GraphData { Name = name } };
        public bool IsValid() => m_Data != null && m_Data.Valid;
        void Check() { if (!IsValid()) throw new InvalidOperationException("This PlayableGraph is not valid"); }
        public void Play() { Check(); m_Data.Playing = true; }
        public void Stop() { Check(); m_Data.Playing = false; }
        public bool IsPlaying() => IsValid() && m_Data.Playing;
        public void Destroy() { Check(); m_Data.Valid = false; m_Data.Playing = false; m_Data.Nodes.Clear(); }
        public string GetEditorName() => m_Data?.Name;
        public int GetOutputCount() => IsValid() ? m_Data.Nodes.OfType<OutputNode>().Count() : 0;
        public int GetPlayableCount() => IsValid() ? m_Data.Nodes.OfType<PlayableNode>().Count() : 0;
        internal PlayableNode AddPlayable(AnimationClip clip) { Check(); var n = new PlayableNode { Graph = this, Clip = clip }; m_Data.Nodes.Add(n); return n; }
        internal OutputNode AddOutput(string name, Object target) { Check(); var n = new OutputNode { Graph = this, Name = name, Target = target }; m_Data.Nodes.Add(n); return n; }
    }

    public static class PlayableExtensions
    {
        public static bool IsValid<U>(this U playable) where U : struct, IPlayable => playable.GetHandle().IsValid();
        public static PlayableGraph GetGraph<U>(this U playable) where U : struct, IPlayable => playable.GetHandle().m_Node?.Graph ?? default;
    }

    public static class PlayableOutputExtensions
    {
        public static bool IsOutputValid<U>(this U output) where U : struct, IPlayableOutput => output.GetHandle().IsValid();
        public static void SetSourcePlayable<U, V>(this U output, V value) where U : struct, IPlayableOutput where V : struct, IPlayable
        {
            OutputNode o = output.GetHandle().m_Node;
            if (o == null || !o.Graph.IsValid()) throw new InvalidOperationException("This PlayableOutput is not valid");
            o.Source = value.GetHandle().m_Node;
        }
        public static Playable GetSourcePlayable<U>(this U output) where U : struct, IPlayableOutput => new Playable { m_Handle = new PlayableHandle { m_Node = output.GetHandle().m_Node?.Source } };
    }

    public struct Playable : IPlayable
    {
        internal PlayableHandle m_Handle;
        public PlayableHandle GetHandle() => m_Handle;
        public static Playable Null => default;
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
        public static implicit operator Playable(AnimationClipPlayable p) => new Playable { m_Handle = p.m_Handle };
    }

    public struct AnimationPlayableOutput : IPlayableOutput
    {
        PlayableOutputHandle m_Handle;
        public PlayableOutputHandle GetHandle() => m_Handle;
        public static AnimationPlayableOutput Create(PlayableGraph graph, string name, Animator target) =>
            new AnimationPlayableOutput { m_Handle = new PlayableOutputHandle { m_Node = graph.AddOutput(name, target) } };
        public Animator GetTarget() => m_Handle.m_Node?.Target as Animator;
        public void SetTarget(Animator value) { if (m_Handle.m_Node != null) m_Handle.m_Node.Target = value; }
    }
}
