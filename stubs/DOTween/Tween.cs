// Stands in for the tweening library's tweens (DG.Tweening): Tween, Tweener with Kill, the chained
// settings (SetEase, SetUpdate, SetDelay, OnUpdate, OnComplete) and the shortcuts DOFade, DOScale, DOMove.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal UnityEngine.Object target;
        internal float duration, delay;
        internal double elapsed;
        internal Ease ease = Ease.OutQuad; // the library's default ease
        internal bool unscaled, started, killed;
        internal TweenCallback onUpdate, onComplete;

        // A killed tween does nothing more. Completed tweens are killed too.
        public void Kill()
        {
            if (killed) return;
            killed = true;
            DOTween.tweens.Remove(this);
        }

        internal abstract void Begin();
        internal abstract void Apply(float easedTime);
        internal abstract void Finish();

        // The start value is read once the delay has passed; the last step sets the end value exactly.
        // Times within a tenth of a millisecond count as reached, so 0.4 s takes 24 frames of 1/60 s.
        internal void Step(float deltaTime)
        {
            const double slack = 1e-4;
            elapsed += deltaTime;
            if (!started)
            {
                if (elapsed < delay - slack) return;
                started = true;
                Begin();
            }
            float t = elapsed - delay >= duration - slack ? 1f : Mathf.Clamp01((float)((elapsed - delay) / duration));
            if (t < 1f) Apply(Eased(ease, t)); else Finish();
            if (onUpdate != null) onUpdate();
            if (killed || t < 1f) return;
            Kill();
            if (onComplete != null) onComplete();
        }

        internal static float Eased(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return t * (2f - t);
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: { float u = 1f - t; return 1f - u * u * u; }
                default: // InOutCubic
                    if (t < 0.5f) return 4f * t * t * t;
                    float w = 2f - 2f * t;
                    return 1f - w * w * w / 2f;
            }
        }

        internal static float Lerp(float a, float b, float e) { return a + (b - a) * e; }
        internal static Vector3 Lerp(Vector3 a, Vector3 b, float e) { return a + (b - a) * e; }
    }

    public abstract class Tweener : Tween { }

    // A tween of one value read by a getter and written by a setter.
    internal sealed class ValueTweener<T> : Tweener
    {
        readonly Func<T> get;
        readonly Action<T> set;
        readonly Func<T, T, float, T> lerp;
        readonly T end;
        T start;

        internal ValueTweener(UnityEngine.Object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            this.target = target;
            this.get = get;
            this.set = set;
            this.end = end;
            this.duration = duration;
            this.lerp = lerp;
            DOTween.Add(this);
        }

        internal override void Begin() { start = get(); }
        internal override void Apply(float easedTime) { set(lerp(start, end, easedTime)); }
        internal override void Finish() { set(end); }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        // true: moves on unscaled time, so it runs while Time.timeScale is 0.
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return new ValueTweener<float>(target, () => target.alpha, v => target.alpha = v, endValue, duration, Tween.Lerp);
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return new ValueTweener<float>(target, () => target.color.a, v => { Color c = target.color; c.a = v; target.color = c; },
                endValue, duration, Tween.Lerp);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new ValueTweener<Vector3>(target, () => target.localScale, v => target.localScale = v, endValue, duration, Tween.Lerp);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return new ValueTweener<Vector3>(target, () => target.position, v => target.position = v, endValue, duration, Tween.Lerp);
        }
    }
}
