// Stand-in for the DOTween tween engine (DG.Tweening): tweens stepped each frame in scaled time by a
// hidden object, with eases, loops, delays, relative targets and completion callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public enum Ease { Linear, OutSine, OutQuad }
    public enum LoopType { Restart, Yoyo }
    public delegate void TweenCallback();

    public class Tween
    {
        internal Object target;
        internal bool hasTarget, playing = true, alive = true, started, done, relative, autoKill = true;
        internal float duration, elapsed;
        internal int loops = 1, completedLoops;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal Action<Tween> onStart;
        internal Action<float> apply;
        internal TweenCallback onComplete, onStepComplete;

        /// <summary>
        /// Pause here returns nothing, whereas DOTween's Pause is an extension method that returns
        /// the tween for chaining.
        /// </summary>
        public void Pause() { playing = false; }

        internal void Rewind()
        {
            elapsed = 0; completedLoops = 0; done = false; playing = false;
            apply?.Invoke(0);
        }

        internal void Step(float dt)
        {
            if (hasTarget && target == null) { alive = false; return; }
            if (!playing || done) return;
            elapsed += dt;
            if (elapsed < 0) return;
            if (!started) { started = true; onStart?.Invoke(this); }
            while (true)
            {
                bool loopEnd = elapsed >= duration;
                float p = loopEnd ? 1 : elapsed / duration;
                apply?.Invoke(Evaluate(ease, loopType == LoopType.Yoyo && completedLoops % 2 == 1 ? 1 - p : p));
                if (!loopEnd) return;
                completedLoops++;
                bool last = loops >= 0 && completedLoops >= loops;
                if (last) { done = true; playing = false; if (autoKill) alive = false; }
                onStepComplete?.Invoke();
                if (last) { onComplete?.Invoke(); return; }
                elapsed = duration > 0 ? elapsed - duration : 0;
                if (duration <= 0 && loops < 0) return;
            }
        }

        static float Evaluate(Ease ease, float x)
        {
            switch (ease)
            {
                case Ease.OutSine: return MathF.Sin(x * MathF.PI / 2);
                case Ease.OutQuad: return 1 - (1 - x) * (1 - x);
                default: return x;
            }
        }
    }

    public class Tweener : Tween
    {
        internal static Tweener Make(Object target, float duration, Action<Tween> onStart, Action<float> apply)
        {
            var t = new Tweener { target = target, hasTarget = !ReferenceEquals(target, null), duration = duration, onStart = onStart, apply = apply };
            DOTween.Add(t);
            return t;
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> s_Tweens = new List<Tween>();
        static DOTweenRunner s_Runner;

        /// <summary>
        /// Init takes no settings and returns nothing, unlike DOTween.Init, which accepts
        /// recycling, safe-mode and logging options and returns an init object; here a second call
        /// does nothing.
        /// </summary>
        public static void Init()
        {
            if (s_Runner != null) return;
            s_Tweens.Clear();
            var go = new GameObject("[DOTween]");
            Object.DontDestroyOnLoad(go);
            s_Runner = go.AddComponent<DOTweenRunner>();
        }

        internal static void Add(Tween t)
        {
            Init();
            if (!s_Tweens.Contains(t)) s_Tweens.Add(t);
        }

        internal static void StepAll(float dt)
        {
            foreach (var t in s_Tweens.ToArray())
            {
                if (!t.alive) continue;
                try { t.Step(dt); }
                catch (Exception e) { Debug.LogException(e); }
            }
            s_Tweens.RemoveAll(t => !t.alive);
        }
    }

    internal class DOTweenRunner : MonoBehaviour
    {
        void Update() { DOTween.StepAll(Time.deltaTime); }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween { t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (!t.started) t.elapsed = -delay; return t; }
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.relative = isRelative; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { t.onStepComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = default, to = default;
            return Tweener.Make(target, duration, t => { from = target.localPosition; to = t.relative ? from + endValue : endValue; },
                e => target.localPosition = from + (to - from) * e);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return Axis(target, endValue, duration, 0, true);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return Axis(target, endValue, duration, 1, true);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            return Axis(target, endValue, duration, 0, false);
        }

        static Tweener Axis(Transform target, float endValue, float duration, int axis, bool local)
        {
            float from = 0, to = 0;
            return Tweener.Make(target, duration, t =>
            {
                var p = local ? target.localPosition : target.position;
                from = axis == 0 ? p.x : p.y;
                to = t.relative ? from + endValue : endValue;
            }, e =>
            {
                var p = local ? target.localPosition : target.position;
                if (axis == 0) p.x = from + (to - from) * e; else p.y = from + (to - from) * e;
                if (local) target.localPosition = p; else target.position = p;
            });
        }

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            Color from = default, to = default;
            return Tweener.Make(target, duration, t =>
            {
                from = target.color;
                to = t.relative ? new Color(from.r + endValue.r, from.g + endValue.g, from.b + endValue.b, from.a + endValue.a) : endValue;
            }, e => target.color = new Color(from.r + (to.r - from.r) * e, from.g + (to.g - from.g) * e, from.b + (to.b - from.b) * e, from.a + (to.a - from.a) * e));
        }
    }
}
