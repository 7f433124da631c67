// Stand-in of DOTween (Demigiant): tweens, sequences and the shortcut methods that src calls, run once
// a frame by the engine stand-in's player loop over simulated time.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum Ease { Linear, InSine, InQuart, OutBack, OutQuad }
    public enum LoopType { Restart, Yoyo }

    public static class DOTween
    {
        public static float timeScale = 1f;
        static readonly List<Tween> running = new List<Tween>();

        public static Sequence Sequence() { return Play(new Sequence()); }
        public static int KillAll(bool complete = false)
        {
            int n = running.Count;
            foreach (Tween t in running.ToArray()) t.Kill(complete);
            running.Clear();
            return n;
        }

        internal static T Play<T>(T tween) where T : Tween
        {
            Player.FrameHooks -= Update;
            Player.FrameHooks += Update;
            running.Add(tween);
            return tween;
        }
        internal static void Remove(Tween tween) { running.Remove(tween); }

        internal static int Kill(object target, bool complete)
        {
            int n = 0;
            foreach (Tween t in running.ToArray()) if (t.target != null && t.target.Equals(target)) { t.Kill(complete); n++; }
            return n;
        }

        static void Update()
        {
            float dt = Time.deltaTime * timeScale;
            foreach (Tween t in running.ToArray())
            {
                if (t.killed) { running.Remove(t); continue; }
                if (t.target is UnityEngine.Object o && o == null) { t.Kill(false); continue; }
                t.Advance(dt);
            }
        }

        internal static float Evaluate(Ease ease, float t)
        {
            const float s = 1.70158f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.InQuart: return t * t * t * t;
                case Ease.OutBack: t -= 1f; return t * t * ((s + 1f) * t + s) + 1f;
                default: return t * (2f - t);
            }
        }
    }

    public abstract class Tween
    {
        internal object target;
        internal float duration, delay, position;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1;
        internal LoopType loop_type;
        internal TweenCallback on_complete;
        internal bool killed, completed, sequenced;

        internal float FullDuration { get { return loops < 0 ? float.PositiveInfinity : delay + duration * loops; } }

        internal void Advance(float dt)
        {
            if (killed || completed) return;
            Goto(position + dt);
            if (position >= FullDuration) Complete();
        }
        // Moves to a position of the whole tween (delay included) and applies it.
        internal void Goto(float to)
        {
            position = to;
            float t = to - delay;
            if (t < 0f) return;
            int loop = duration <= 0f ? 0 : (int)(t / duration);
            float local;
            if (loops >= 0 && loop >= loops) { loop = loops - 1; local = 1f; }
            else local = duration <= 0f ? 1f : (t - loop * duration) / duration;
            if (loop_type == LoopType.Yoyo && loop % 2 == 1) local = 1f - local;
            Apply(local, loop);
        }
        internal virtual void Apply(float local, int loop) { }
        void Complete()
        {
            completed = true;
            if (!sequenced) DOTween.Remove(this);
            on_complete?.Invoke();
            killed = !sequenced;
        }
        public void Kill(bool complete = false)
        {
            if (killed) return;
            if (complete && loops >= 0) { Goto(FullDuration); if (!completed) Complete(); }
            killed = true;
            DOTween.Remove(this);
        }
    }

    public class Tweener : Tween
    {
        readonly Action<float> apply;
        readonly Action startup;
        bool started;
        internal Tweener(object target, float duration, Action startup, Action<float> apply)
        {
            this.target = target; this.duration = duration; this.startup = startup; this.apply = apply;
        }
        internal override void Apply(float local, int loop)
        {
            if (!started) { started = true; startup?.Invoke(); }
            apply(DOTween.Evaluate(ease, local));
        }

        internal static Tweener To<T>(object target, Func<T> getter, Action<T> setter, T end, float duration, Func<T, T, float, T> lerp)
        {
            T start = default(T);
            return DOTween.Play(new Tweener(target, duration, () => start = getter(), e => setter(lerp(start, end, e))));
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<KeyValuePair<float, Tween>> items = new List<KeyValuePair<float, Tween>>();
        readonly List<KeyValuePair<float, TweenCallback>> callbacks = new List<KeyValuePair<float, TweenCallback>>();
        float reached = -1f;

        public Sequence Append(Tween t)
        {
            DOTween.Remove(t);
            t.sequenced = true;
            items.Add(new KeyValuePair<float, Tween>(duration, t));
            duration += t.FullDuration;
            return this;
        }
        public Sequence AppendInterval(float interval) { duration += interval; return this; }
        public Sequence AppendCallback(TweenCallback callback)
        {
            callbacks.Add(new KeyValuePair<float, TweenCallback>(duration, callback));
            return this;
        }
        /// <summary>
        /// A Sequence never applies its ease here, because local maps straight to time, so SetEase
        /// on a Sequence does nothing in this stub, unlike DOTween, which eases the whole sequence
        /// timeline.
        /// </summary>
        internal override void Apply(float local, int loop)
        {
            float t = local * duration;
            foreach (KeyValuePair<float, Tween> item in items)
                if (t >= item.Key && !item.Value.killed) item.Value.Goto(Math.Min(t - item.Key, item.Value.FullDuration));
            foreach (KeyValuePair<float, TweenCallback> cb in callbacks)
                if (cb.Key > reached && cb.Key <= t) cb.Value();
            reached = t;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops == 0 ? 1 : loops; t.loop_type = loopType; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.on_complete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        static Color LerpColor(Color a, Color b, float e) { return new Color(a.r + (b.r - a.r) * e, a.g + (b.g - a.g) * e, a.b + (b.b - a.b) * e, a.a + (b.a - a.a) * e); }
        static float LerpFloat(float a, float b, float e) { return a + (b - a) * e; }
        static Vector2 LerpV2(Vector2 a, Vector2 b, float e) { return a + (b - a) * e; }
        static Vector3 LerpV3(Vector3 a, Vector3 b, float e) { return a + (b - a) * e; }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            return Tweener.To(target, () => target.color, c => target.color = c, endValue, duration, LerpColor);
        }
        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return Tweener.To(target, () => target.color.a, a => target.color = new Color(target.color.r, target.color.g, target.color.b, a), endValue, duration, LerpFloat);
        }
        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            return Tweener.To(target, () => target.volume, v => target.volume = v, endValue, duration, LerpFloat);
        }
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Tweener.To(target, () => target.localScale, s => target.localScale = s, endValue, duration, LerpV3);
        }
        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
        {
            return Tweener.To(target, () => target.sizeDelta, s => target.sizeDelta = s, endValue, duration, LerpV2);
        }
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return Tweener.To(target, () => target.anchoredPosition,
                p => target.anchoredPosition = snapping ? new Vector2(Mathf.Round(p.x), Mathf.Round(p.y)) : p, endValue, duration, LerpV2);
        }
        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            return Tweener.To(target, () => target.anchoredPosition.x, x => target.anchoredPosition = new Vector2(x, target.anchoredPosition.y), endValue, duration, LerpFloat);
        }
        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            return Tweener.To(target, () => target.anchoredPosition.y, y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y), endValue, duration, LerpFloat);
        }
        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }
    }
}
