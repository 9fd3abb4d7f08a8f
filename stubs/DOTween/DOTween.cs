// Stands in for the tweening library (DG.Tweening): DOTween.Init and DOTween.To. Init makes a kept
// object "[DOTween]" whose component moves every live tween on each frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;

namespace DG.Tweening
{
    public enum Ease { Linear, InQuad, OutQuad, InCubic, OutCubic, InOutCubic }

    public delegate void TweenCallback();

    public static class DOTween
    {
        // Live tweens in start order. The runner empties it when it is destroyed (an engine reset).
        internal static List<Tween> tweens = new List<Tween>();
        static TweenRunner runner;

        // Idempotent; makes the runner again if the engine destroyed it.
        public static void Init()
        {
            if (runner != null) return;
            GameObject go = new GameObject("[DOTween]");
            UnityEngine.Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<TweenRunner>();
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new ValueTweener<float>(null, () => getter(), x => setter(x), endValue, duration, Tween.Lerp);
        }

        internal static void Add(Tween tween)
        {
            Init();
            tweens.Add(tween);
        }

        internal static void Step(TweenRunner caller)
        {
            if (!ReferenceEquals(caller, runner)) return;
            // Tweens started by a callback during this step move from the next frame on.
            foreach (Tween tween in tweens.ToArray())
            {
                if (tween.killed) continue;
                // A tween whose target was destroyed is dropped without callbacks.
                if (tween.target is object && tween.target == null) { tween.Kill(); continue; }
                try
                {
                    tween.Step(tween.unscaled ? Time.unscaledDeltaTime : Time.deltaTime);
                }
                catch (Exception e)
                {
                    tween.Kill();
                    Console.Error.WriteLine("Exception in a tween (dropped): " + e);
                }
            }
        }

        internal static void Drop(TweenRunner caller)
        {
            if (!ReferenceEquals(caller, runner)) return;
            runner = null;
            foreach (Tween tween in tweens) tween.killed = true;
            tweens.Clear();
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    // The component of the kept "[DOTween]" object.
    public class TweenRunner : MonoBehaviour
    {
        void Update() { DOTween.Step(this); }
        void OnDestroy() { DOTween.Drop(this); }
    }
}
