// Stand-in for DOTween (DG.Tweening): the move tweens the scripts start, run on the frame loop by a hidden runner.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal float duration, elapsed;
        internal TweenCallback onComplete;
        internal bool killed, started;
        internal abstract bool TargetAlive { get; }
        internal abstract void Begin();
        internal abstract void Apply(float t);

        internal void Advance(float dt)
        {
            if (killed) return;
            if (!TargetAlive) { Kill(); return; }
            if (!started) { started = true; Begin(); }
            elapsed += dt;
            float t = duration <= 0f ? 1f : Mathf.Clamp01(elapsed / duration);
            // The ease is always OutQuad here. DOTween's SetEase can change a tween's ease, and
            // this stub offers no such call.
            Apply(t * (2f - t)); // DOTween's default ease: OutQuad
            if (t >= 1f) { Kill(); onComplete?.Invoke(); }
        }

        /// <summary>Stops the tween where it is; with complete, jumps to the end value and fires OnComplete.</summary>
        public void Kill(bool complete = false)
        {
            if (killed) return;
            killed = true;
            TweenRunner.tweens.Remove(this);
            if (!complete || !TargetAlive) return;
            if (!started) Begin();
            Apply(1f);
            onComplete?.Invoke();
        }
    }

    public class Tweener : Tween
    {
        readonly UnityEngine.Object target;
        readonly Func<float> get;
        readonly Action<float> set;
        readonly float end;
        readonly bool snapping;
        float from;

        internal Tweener(UnityEngine.Object target, Func<float> get, Action<float> set, float end, float duration, bool snapping)
        {
            this.target = target; this.get = get; this.set = set; this.end = end; this.duration = duration; this.snapping = snapping;
            TweenRunner.Add(this);
        }

        internal override bool TargetAlive { get { return target != null; } }
        internal override void Begin() { from = get(); }
        internal override void Apply(float t)
        {
            float v = from + (end - from) * t;
            set(snapping ? Mathf.Round(v) : v);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return new Tweener(target, () => target.localPosition.x, v => { Vector3 p = target.localPosition; p.x = v; target.localPosition = p; }, endValue, duration, snapping);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return new Tweener(target, () => target.localPosition.y, v => { Vector3 p = target.localPosition; p.y = v; target.localPosition = p; }, endValue, duration, snapping);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return new Tweener(target, () => target.position.y, v => { Vector3 p = target.position; p.y = v; target.position = p; }, endValue, duration, snapping);
        }
    }

    /// <summary>The hidden object whose Update advances every running tween by Time.deltaTime.</summary>
    internal class TweenRunner : MonoBehaviour
    {
        static TweenRunner instance;
        internal static readonly List<Tween> tweens = new List<Tween>();

        internal static void Add(Tween t)
        {
            if (instance == null)
            {
                var go = new GameObject("[DOTween]");
                instance = go.AddComponent<TweenRunner>();
                DontDestroyOnLoad(go);
            }
            tweens.Add(t);
        }

        void Update()
        {
            foreach (Tween t in tweens.ToArray()) t.Advance(Time.deltaTime);
        }
    }
}
