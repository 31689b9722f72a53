// Stand-in for the DOTween library (DG.Tweening): tweens, chain settings and eases, advanced on the engine loop's time (headless; see README).
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum Ease
    {
        /// <summary>
        /// The enum holds only these thirteen eases, unlike DOTween's, which also has Linear, the
        /// InOut forms of the other curves and more; Evaluate's default branch computes OutBounce.
        /// </summary>
        InQuad, OutQuad, InCubic, OutCubic, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InBack, OutBack, OutElastic, OutBounce
    }

    // Registered at creation and started lazily on the loop (after its delay), so chained settings made in the same statement apply.
    public abstract class Tween
    {
        internal float delay;
        internal Ease ease = Ease.OutQuad;
        internal bool relative;
        internal TweenCallback onComplete;
        internal Object target;
        internal bool hasTarget;
        internal bool killed;
        private readonly float duration;
        private float elapsed;
        private bool started;

        internal Tween(Object target, float duration)
        {
            this.target = target;
            hasTarget = !ReferenceEquals(target, null);
            this.duration = duration;
            TweenLoop.Add(this);
        }

        protected abstract void Begin();

        protected abstract void Apply(float k);

        // Advances by dt; false once it has completed or its target is destroyed.
        internal bool Step(float dt)
        {
            if (killed || hasTarget && target == null)
            {
                return false;
            }
            elapsed += dt;
            if (elapsed + 1e-4f < delay)
            {
                return true;
            }
            if (!started)
            {
                started = true;
                Begin();
            }
            float t = duration > 0 ? (elapsed - delay) / duration : 1f;
            if (t > 1f - 1e-4f)
            {
                Apply(1f);
                onComplete?.Invoke();
                return false;
            }
            Apply(Eases.Evaluate(ease, Math.Max(0f, t)));
            return true;
        }
    }

    // Tweens a value of one or more float components from the start value (read at start) to the end value.
    public class Tweener : Tween
    {
        private readonly Func<float[]> get;
        private readonly Action<float[]> set;
        private readonly float[] end;
        private float[] from;
        private float[] to;

        internal Tweener(Object target, float duration, Func<float[]> get, Action<float[]> set, params float[] end)
            : base(target, duration)
        {
            this.get = get;
            this.set = set;
            this.end = end;
        }

        protected override void Begin()
        {
            from = get();
            to = new float[end.Length];
            for (int i = 0; i < end.Length; i++)
            {
                to[i] = relative ? from[i] + end[i] : end[i];
            }
        }

        protected override void Apply(float k)
        {
            var value = new float[end.Length];
            for (int i = 0; i < end.Length; i++)
            {
                value[i] = k == 1f ? to[i] : from[i] + (to[i] - from[i]) * k;
            }
            set(value);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T SetRelative<T>(this T t) where T : Tween
        {
            t.relative = true;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            // Only a UnityEngine.Object is kept as the target here; any other object leaves the
            // tween with no target, so Kill never finds it, unlike DOTween, which accepts any
            // object as a target or id.
            t.target = target as Object;
            t.hasTarget = !ReferenceEquals(t.target, null);
            return t;
        }
    }

    // Robert Penner's easing equations on normalized time (overshoot 1.70158, elastic period 0.3).
    internal static class Eases
    {
        public static float Evaluate(Ease ease, float t)
        {
            const float s = 1.70158f;
            switch (ease)
            {
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return t * (2f - t);
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: t -= 1f; return t * t * t + 1f;
                case Ease.InQuint: return t * t * t * t * t;
                case Ease.OutQuint: t -= 1f; return t * t * t * t * t + 1f;
                case Ease.InOutQuint:
                    t *= 2f;
                    if (t < 1f)
                    {
                        return 0.5f * t * t * t * t * t;
                    }
                    t -= 2f;
                    return 0.5f * (t * t * t * t * t + 2f);
                case Ease.InExpo: return t == 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1));
                case Ease.OutExpo: return 1f - (float)Math.Pow(2, -10 * t);
                case Ease.InBack: return t * t * ((s + 1f) * t - s);
                case Ease.OutBack: t -= 1f; return t * t * ((s + 1f) * t + s) + 1f;
                case Ease.OutElastic:
                    return t == 0f ? 0f : (float)(Math.Pow(2, -10 * t) * Math.Sin((t - 0.075) * 2 * Math.PI / 0.3)) + 1f;
                default:
                    if (t < 1f / 2.75f)
                    {
                        return 7.5625f * t * t;
                    }
                    if (t < 2f / 2.75f)
                    {
                        t -= 1.5f / 2.75f;
                        return 7.5625f * t * t + 0.75f;
                    }
                    if (t < 2.5f / 2.75f)
                    {
                        t -= 2.25f / 2.75f;
                        return 7.5625f * t * t + 0.9375f;
                    }
                    t -= 2.625f / 2.75f;
                    return 7.5625f * t * t + 0.984375f;
            }
        }
    }

    // Advances every live tween by one frame in the loop's tween phase (Engine.OnTweens).
    internal static class TweenLoop
    {
        private static List<Tween> tweens = new List<Tween>();

        static TweenLoop()
        {
            Engine.OnTweens += Tick;
        }

        public static void Add(Tween tween)
        {
            tweens.Add(tween);
        }

        // Kills every live tween of the target; returns how many.
        public static int Kill(Object target)
        {
            var live = tweens.FindAll(t => !t.killed && t.hasTarget && ReferenceEquals(t.target, target));
            live.ForEach(t => t.killed = true);
            return live.Count;
        }

        private static void Tick()
        {
            var current = tweens;
            int count = current.Count;
            var next = new List<Tween>();
            for (int i = 0; i < count; i++)
            {
                bool alive = false;
                try
                {
                    alive = current[i].Step(Engine.FrameTime);
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
                if (alive)
                {
                    next.Add(current[i]);
                }
            }
            for (int i = count; i < current.Count; i++)
            {
                next.Add(current[i]);
            }
            tweens = next;
        }
    }
}
