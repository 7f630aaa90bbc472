// Stands in for DOTween (DG.Tweening): tweens that move and turn their transform frame by frame, by
// duration or by speed, with Linear or OutQuad ease (OutQuad when none is set), OnComplete and DOKill;
// and the DOTweenAnimation component. A hidden MonoBehaviour ticks them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum Ease { Linear, OutQuad }
    public enum AxisConstraint { None = 0, Y = 4 }
    public enum RotateMode { Fast }

    public class Tween
    {
        internal object target;
        internal float duration, elapsed, eased;
        internal bool speedBased, started, playing = true;
        internal int loops = 1;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal Action begin;
        internal Func<float> distance;
        internal Action<float, float> apply;

        internal void Tick(float dt)
        {
            if (!started)
            {
                started = true;
                begin?.Invoke();
                if (speedBased && distance != null)
                {
                    float d = distance();
                    duration = d == 0 ? 0 : d / duration;
                }
            }
            elapsed += dt;
            float total = loops < 0 ? float.MaxValue : duration * loops;
            float p = duration <= 0 ? 1 : Math.Min(elapsed / duration, 1);
            float e = ease == Ease.Linear ? p : 1 - (1 - p) * (1 - p);
            apply?.Invoke(eased, e);
            eased = e;
            if (elapsed >= total)
            {
                DOTweenTicker.tweens.Remove(this);
                playing = false;
                onComplete?.Invoke();
            }
        }
    }

    public class Tweener : Tween { }

    internal class DOTweenTicker : MonoBehaviour
    {
        internal static List<Tween> tweens = new List<Tween>();
        static DOTweenTicker ticker;

        static DOTweenTicker() => Engine.OnReset += () => { tweens.Clear(); ticker = null; };

        internal static T Add<T>(T t) where T : Tween
        {
            if (!ticker) ticker = new GameObject("[DOTween]").AddComponent<DOTweenTicker>();
            tweens.Add(t);
            return t;
        }

        void Update()
        {
            foreach (var t in tweens.ToArray())
                if (t.playing && tweens.Contains(t)) t.Tick(Time.deltaTime);
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// The complete argument is ignored, so tweens are dropped without reaching their end
        /// values or calling OnComplete, unlike DOTween, where true completes each tween before
        /// killing it. Tweens whose target is the component's transform are killed too, not only
        /// those targeting the component itself.
        /// </summary>
        public static int DOKill(this Component target, bool complete = false) =>
            DOTweenTicker.tweens.RemoveAll(t => t.target == (object)target || t.target == (object)target.transform);

        /// <summary>
        /// snapping is ignored here; in DOTween, true rounds each tweened value to whole numbers.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            Vector3 start = default;
            return DOTweenTicker.Add(new Tweener
            {
                target = target, duration = duration,
                begin = () => start = target.position,
                distance = () => Vector3.Distance(start, endValue),
                apply = (_, e) => target.position = start + (endValue - start) * e,
            });
        }

        public static Tweener DOBlendableMoveBy(this Transform target, Vector3 byValue, float duration, bool snapping = false) =>
            DOTweenTicker.Add(new Tweener
            {
                target = target, duration = duration,
                distance = () => byValue.magnitude,
                apply = (from, to) => target.position += byValue * (to - from),
            });

        public static Tweener DOBlendableLocalRotateBy(this Transform target, Vector3 byValue, float duration, RotateMode mode = RotateMode.Fast) =>
            DOTweenTicker.Add(new Tweener
            {
                target = target, duration = duration,
                apply = (from, to) => target.localRotation = target.localRotation * Quaternion.Euler(byValue * (to - from)),
            });

        /// <summary>Turns to face a point; with an axis constraint only that axis of the rotation turns.</summary>
        public static Tweener DOLookAt(this Transform target, Vector3 towards, float duration, AxisConstraint axisConstraint = AxisConstraint.None)
        {
            Quaternion start = default, end = default;
            return DOTweenTicker.Add(new Tweener
            {
                target = target, duration = duration,
                begin = () =>
                {
                    start = target.rotation;
                    Vector3 s = start.eulerAngles, l = Quaternion.LookRotation(towards - target.position).eulerAngles;
                    end = Quaternion.Euler(
                        axisConstraint == AxisConstraint.None ? l.x : s.x,
                        l.y,
                        axisConstraint == AxisConstraint.None ? l.z : s.z);
                },
                apply = (_, e) => target.rotation = Quaternion.Slerp(start, end, e),
            });
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetSpeedBased<T>(this T t, bool isSpeedBased = true) where T : Tween { t.speedBased = isSpeedBased; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class TweenExtensions
    {
        public static bool IsPlaying(this Tween t) => t.playing && DOTweenTicker.tweens.Contains(t);
    }

    /// <summary>An inspector-made tween (a pulse or a bounce): it plays, pauses and restarts; loops -1 repeats.</summary>
    public class DOTweenAnimation : MonoBehaviour
    {
        public float duration = 1f;
        public int loops = -1;
        [NonSerialized] Tween _tween;
        /// <summary>
        /// The tween has no apply step, so only its time runs and nothing on the object changes,
        /// unlike DOTween's DOTweenAnimation, which animates the property set in the inspector.
        /// </summary>
        public Tween tween => _tween ??= DOTweenTicker.Add(new Tween { target = this, duration = duration, loops = loops, playing = false });

        public void DOPlay() { if (!DOTweenTicker.tweens.Contains(tween)) DOTweenTicker.Add(tween); tween.playing = true; }
        public void DOPause() => tween.playing = false;
        public void DORestart() { tween.elapsed = 0; tween.eased = 0; DOPlay(); }
    }
}
