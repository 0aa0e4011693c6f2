// A small working replacement for the DOTween animation library (DG.Tweening), not served by any
// registry: tweens move, fade, shake and rotate their targets over the stand-in's frames,
// OnComplete fires when a tween ends, SetLoops repeats, SetEase shapes; a tween dies with its target.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public abstract class Tween
    {
        internal UnityEngine.Object target;
        internal float duration, elapsed;
        internal int loops = 1, loopsDone;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal Action begin;
        internal Action<float> apply;
        internal bool started, killed, playing = true;
    }

    public class Tweener : Tween { }

    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static bool hooked;

        static TweenManager() { UnityHost.OnReset += () => { tweens.Clear(); hooked = false; }; }

        internal static Tweener Add(UnityEngine.Object target, float duration, Action begin, Action<float> apply)
        {
            if (!hooked) { Engine.FrameTick += Update; hooked = true; }
            var t = new Tweener { target = target, duration = duration, begin = begin, apply = apply };
            tweens.Add(t);
            return t;
        }

        internal static int Play(UnityEngine.Object target)
        {
            int n = 0;
            foreach (var t in tweens.Where(t => t.target == (object)target && !t.playing)) { t.playing = true; n++; }
            return n;
        }

        static float Eased(Ease e, float t)
        {
            switch (e)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine: return -((float)Math.Cos(Math.PI * t) - 1f) / 2f;
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - (float)Math.Pow(-2 * t + 2, 2) / 2;
                default: return 1 - (1 - t) * (1 - t);
            }
        }

        static void Update()
        {
            foreach (var t in tweens.ToList())
            {
                if (t.killed || !t.target) { tweens.Remove(t); continue; }
                if (!t.playing) continue;
                if (!t.started) { t.started = true; t.begin?.Invoke(); }
                t.elapsed += Time.deltaTime;
                float k = t.duration <= 0 ? 1f : Mathf.Clamp01(t.elapsed / t.duration);
                t.apply(Eased(t.ease, k));
                if (k < 1f) continue;
                t.loopsDone++;
                if (t.loops < 0 || t.loopsDone < t.loops) { t.elapsed = 0; t.begin?.Invoke(); continue; }
                tweens.Remove(t);
                t.killed = true;
                if (t.onComplete != null) Engine.Call(() => { t.onComplete(); return null; });
            }
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// This stub ignores snapping, whereas DOTween rounds the moved values to whole numbers
        /// when snapping is true.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            Vector3 from = Vector3.zero;
            return TweenManager.Add(target, duration, () => from = target.position, k => target.position = Vector3.Lerp(from, endValue, k));
        }

        /// <summary>
        /// In Fast mode this stub lerps the Euler angles one component at a time, so it can turn
        /// the long way round. DOTween's Fast mode takes the shortest rotation.
        /// </summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Quaternion from = Quaternion.identity;
            bool add = mode == RotateMode.LocalAxisAdd || mode == RotateMode.WorldAxisAdd;
            return TweenManager.Add(target, duration, () => from = target.localRotation,
                k => target.localRotation = add ? from * Quaternion.Euler(endValue * k)
                                                : Quaternion.Euler(Vector3.Lerp(from.eulerAngles, endValue, k)));
        }

        /// <summary>
        /// This stub shakes along a fixed sine and cosine path and ignores randomness and snapping,
        /// whereas DOTween picks random shake directions.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            Vector3 origin = Vector3.zero;
            return TweenManager.Add(target, duration, () => origin = target.localPosition, k =>
            {
                if (k >= 1f) { target.localPosition = origin; return; }
                float amp = fadeOut ? strength * (1f - k) : strength;
                float a = k * vibrato * 2f * Mathf.PI;
                target.localPosition = origin + new Vector3((float)Math.Sin(a), (float)Math.Cos(a * 1.3f), 0) * amp;
            }).SetEase(Ease.Linear);
        }

        public static int DOPlay(this Component target) => TweenManager.Play(target) + TweenManager.Play(target.transform);
    }

    public static class ShortcutExtensions46
    {
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            float from = 0;
            return TweenManager.Add(target, duration, () => from = target.color.a, k =>
            {
                var c = target.color; c.a = Mathf.Lerp(from, endValue, k); target.color = c;
            });
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : loops; return t; }
    }
}
