// Stand-in for the DOTween plugin (plugin stand-in): the shortcut tweens the scripts call (a transform's local x, a
// graphic's colour) and the tween's onComplete callback. A tween moves its value from where it is to the end value over
// the given time, linearly, one step each frame (Time.deltaTime) from a hidden driver object; a duration of 0 sets the
// end value at once. When the value arrives, onComplete runs. A tween whose target has been destroyed stops.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        public TweenCallback onComplete;
        internal float duration;
        internal float elapsed;
        internal UnityEngine.Object target;

        // Sets the value at the fraction t (0..1) of the way.
        internal abstract void Apply(float t);

        // One step of deltaTime; true when the tween has ended (done or its target gone).
        internal bool Step(float deltaTime)
        {
            if (target == null)
            {
                return true;
            }
            elapsed += deltaTime;
            float t = duration <= 0f ? 1f : Mathf.Clamp01(elapsed / duration);
            Apply(t);
            if (t >= 1f)
            {
                onComplete?.Invoke();
                return true;
            }
            return false;
        }
    }

    public class Tweener : Tween
    {
        readonly Action<float> m_Setter;

        internal Tweener(UnityEngine.Object target, float duration, Action<float> setter)
        {
            this.target = target;
            this.duration = duration;
            m_Setter = setter;
        }

        internal override void Apply(float t) => m_Setter(t);
    }

    // Runs the tweens: those of 0 duration end at the next frame's step at the latest, the others over their time.
    internal class TweenDriver : MonoBehaviour
    {
        static TweenDriver s_Instance;
        readonly List<Tween> m_Tweens = new List<Tween>();

        internal static void Add(Tween tween)
        {
            if (s_Instance == null)
            {
                var go = new GameObject("[DOTween]");
                DontDestroyOnLoad(go);
                s_Instance = go.AddComponent<TweenDriver>();
            }
            s_Instance.m_Tweens.Add(tween);
        }

        void Update()
        {
            foreach (Tween tween in m_Tweens.ToArray())
            {
                if (tween.Step(Time.deltaTime))
                {
                    m_Tweens.Remove(tween);
                }
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            float start = target.localPosition.x;
            var tween = new Tweener(target, duration, t =>
            {
                Vector3 p = target.localPosition;
                target.localPosition = new Vector3(Mathf.LerpUnclamped(start, endValue, t), p.y, p.z);
            });
            Start(tween);
            return tween;
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            Color start = target.color;
            var tween = new Tweener(target, duration, t => target.color = Color.LerpUnclamped(start, endValue, t));
            Start(tween);
            return tween;
        }

        // A zero duration reaches the end value at once, as the caller reads it right after; its onComplete, set by the
        // caller after this returns, runs at the next frame.
        static void Start(Tween tween)
        {
            if (tween.duration <= 0f)
            {
                tween.Apply(1f);
            }
            TweenDriver.Add(tween);
        }
    }
}
