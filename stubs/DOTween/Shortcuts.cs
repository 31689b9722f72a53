// Stand-in for DOTween's shortcuts (DOScale, DOMove, DOFade, DOColor, DOKill, DOTween.To, DOVirtual.DelayedCall) (headless; see README).
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return Axis(target, () => target.localScale, v => target.localScale = v, 0, endValue, duration);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return Axis(target, () => target.localScale, v => target.localScale = v, 1, endValue, duration);
        }

        public static Tweener DOScaleZ(this Transform target, float endValue, float duration)
        {
            return Axis(target, () => target.localScale, v => target.localScale = v, 2, endValue, duration);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, () => target.position, v => target.position = v, endValue, duration);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            return Axis(target, () => target.position, v => target.position = v, 0, endValue, duration);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return Axis(target, () => target.position, v => target.position = v, 1, endValue, duration);
        }

        public static Tweener DOMoveZ(this Transform target, float endValue, float duration)
        {
            return Axis(target, () => target.position, v => target.position = v, 2, endValue, duration);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return Axis(target, () => target.localPosition, v => target.localPosition = v, 1, endValue, duration);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return new Tweener(target, duration, () => new[] { target.alpha }, v => target.alpha = v[0], endValue);
        }

        public static Tweener DOColor(this Material target, Color endValue, float duration)
        {
            return new Tweener(target, duration,
                () => { var c = target.color; return new[] { c.r, c.g, c.b, c.a }; },
                v => target.color = new Color(v[0], v[1], v[2], v[3]),
                endValue.r, endValue.g, endValue.b, endValue.a);
        }

        /// <summary>
        /// DOTween's DOKill takes a complete argument; this stub has none and only kills.
        /// </summary>
        public static int DOKill(this Component target)
        {
            return TweenLoop.Kill(target);
        }

        public static int DOKill(this Material target)
        {
            return TweenLoop.Kill(target);
        }

        private static Tweener Vector(Object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration)
        {
            return new Tweener(target, duration,
                () => { var v = get(); return new[] { v.x, v.y, v.z }; },
                v => set(new Vector3(v[0], v[1], v[2])),
                end.x, end.y, end.z);
        }

        // One axis of a vector; the other axes keep their current values.
        private static Tweener Axis(Object target, Func<Vector3> get, Action<Vector3> set, int axis, float end, float duration)
        {
            return new Tweener(target, duration,
                () => { var v = get(); return new[] { axis == 0 ? v.x : axis == 1 ? v.y : v.z }; },
                a =>
                {
                    var v = get();
                    if (axis == 0)
                    {
                        v.x = a[0];
                    }
                    else if (axis == 1)
                    {
                        v.y = a[0];
                    }
                    else
                    {
                        v.z = a[0];
                    }
                    set(v);
                },
                end);
        }
    }

    public static class DOTween
    {
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new Tweener(null, duration, () => new[] { getter() }, v => setter(v[0]), endValue);
        }
    }

    public static class DOVirtual
    {
        // A tween of no value lasting `delay`, whose completion is the callback.
        public static Tween DelayedCall(float delay, TweenCallback callback)
        {
            return new Tweener(null, delay, () => new float[0], v => { }, new float[0]).OnComplete(callback);
        }
    }
}
