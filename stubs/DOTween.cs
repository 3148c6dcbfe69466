// Stand-in for DOTween (DG.Tweening), which no registry serves: DOTween.To, the shortcuts the
// game's scripts call and the tween settings they chain, advanced each frame by the engine
// stand-in (UnityEngine.Engine) on scaled or unscaled time.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease
    {
        Linear,
        InCubic,
        OutCubic,
        OutQuad,
        OutBack,
        InOutSine
    }

    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
    public delegate void TweenCallback();

    /// <summary>
    /// Once its delay is over a tween reads its start value (once), then each update sets the eased
    /// value between start and end, calls OnUpdate, and at the end OnComplete, or restarts when it
    /// loops for ever.
    /// </summary>
    public class Tweener
    {
        readonly Func<Action<float>> begin;
        readonly float duration;
        Action<float> apply;
        Ease ease = Ease.OutQuad;
        AnimationCurve curve;
        float delay, elapsed;
        int loops = 1, loopsDone;
        bool unscaled, started;
        internal bool done;
        TweenCallback onStart, onUpdate, onComplete;

        internal Tweener(float duration, Func<Action<float>> begin)
        {
            this.duration = duration;
            this.begin = begin;
            DOTween.Add(this);
        }

        public Tweener SetEase(Ease ease) { this.ease = ease; curve = null; return this; }
        public Tweener SetEase(AnimationCurve curve) { this.curve = curve; return this; }
        public Tweener SetDelay(float delay) { this.delay = delay; return this; }
        public Tweener SetLoops(int loops) { this.loops = loops; return this; }
        public Tweener SetUpdate(bool isIndependentUpdate) { unscaled = isIndependentUpdate; return this; }
        public Tweener OnStart(TweenCallback action) { onStart = action; return this; }
        public Tweener OnUpdate(TweenCallback action) { onUpdate = action; return this; }
        public Tweener OnComplete(TweenCallback action) { onComplete = action; return this; }

        internal void Update(float scaledDt, float unscaledDt)
        {
            float dt = unscaled ? unscaledDt : scaledDt;
            if (delay > 0)
            {
                delay -= dt;
                if (delay > 0) return;
                dt = -delay;
                delay = 0;
            }
            if (!started)
            {
                started = true;
                apply = begin();
                Call(onStart);
                if (done) return;
            }
            elapsed += dt;
            bool end = duration <= 0 || elapsed >= duration - 1e-6f;
            apply(Eased(end ? 1 : elapsed / duration));
            Call(onUpdate);
            if (!end || done) return;
            loopsDone++;
            if (loops < 0 || loopsDone < loops)
            {
                elapsed = duration > 0 ? elapsed % duration : 0;
                return;
            }
            done = true;
            Call(onComplete);
        }

        internal void Kill(bool complete)
        {
            if (done) return;
            done = true;
            if (!complete) return;
            (apply ?? begin())(Eased(1));
            Call(onComplete);
        }

        float Eased(float t)
        {
            if (curve != null) return curve.Evaluate(t);
            switch (ease)
            {
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1 - (1 - t) * (1 - t) * (1 - t);
                case Ease.OutQuad: return 1 - (1 - t) * (1 - t);
                case Ease.OutBack:
                    const float s = 1.70158f;
                    return (t - 1) * (t - 1) * ((s + 1) * (t - 1) + s) + 1;
                case Ease.InOutSine: return -((float)Math.Cos(Math.PI * t) - 1) / 2;
                default: return t;
            }
        }

        static void Call(TweenCallback callback)
        {
            try
            {
                callback?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }
    }

    public static class DOTween
    {
        static readonly List<Tweener> tweens = new List<Tweener>();

        internal static void Add(Tweener tween) => tweens.Add(tween);

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            new Tweener(duration, () =>
            {
                float start = getter();
                return e => setter(start + (endValue - start) * e);
            });

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) =>
            new Tweener(duration, () =>
            {
                Color start = getter();
                return e => setter(Color.Lerp(start, endValue, e));
            });

        internal static Tweener To(Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration) =>
            new Tweener(duration, () =>
            {
                Vector3 start = getter();
                return e => setter(start + (endValue - start) * e);
            });

        /// <summary>Called by the engine stand-in once a frame; tweens made meanwhile start next frame.</summary>
        internal static void Update(float scaledDt, float unscaledDt)
        {
            foreach (var tween in tweens.ToArray())
            {
                if (!tween.done) tween.Update(scaledDt, unscaledDt);
            }
            tweens.RemoveAll(t => t.done);
        }

        internal static void KillAll()
        {
            foreach (var tween in tweens) tween.done = true;
            tweens.Clear();
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>Does nothing on null: the scripts kill tweens they may never have made.</summary>
        public static void Kill(this Tweener tween, bool complete = false) => tween?.Kill(complete);

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            DOTween.To(() => target.alpha, a => target.alpha = a, endValue, duration);

        public static Tweener DOFade(this Graphic target, float endValue, float duration) =>
            DOTween.To(() => target.color.a, a => target.color = Alpha(target.color, a), endValue, duration);

        public static Tweener DOFade(this AudioSource target, float endValue, float duration) =>
            DOTween.To(() => target.volume, v => target.volume = v, endValue, duration);

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration) =>
            DOTween.To(() => target.color, c => target.color = c, endValue, duration);

        public static Tweener DOValue(this Slider target, float endValue, float duration) =>
            DOTween.To(() => target.value, v => target.value = v, endValue, duration);

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            DOTween.To(() => target.localScale, s => target.localScale = s, endValue, duration);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration) =>
            DOTween.To(() => target.localPosition.x, x => target.localPosition = new Vector3(x, target.localPosition.y, target.localPosition.z), endValue, duration);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration) =>
            DOTween.To(() => target.localPosition.y, y => target.localPosition = new Vector3(target.localPosition.x, y, target.localPosition.z), endValue, duration);

        /// <summary>
        /// This stub moves the local position, unlike DOTween, whose DOMoveY moves the world
        /// position. The two agree only while the transform has no parent offset.
        /// </summary>
        public static Tweener DOMoveY(this Transform target, float endValue, float duration) => target.DOLocalMoveY(endValue, duration);

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration) =>
            DOTween.To(() => target.localEulerAngles, r => target.localEulerAngles = r, endValue, duration);

        public static Tweener DOFieldOfView(this Camera target, float endValue, float duration) =>
            DOTween.To(() => target.fieldOfView, f => target.fieldOfView = f, endValue, duration);

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration) =>
            DOTween.To(() => target.anchoredPosition.y, y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y), endValue, duration);

        /// <summary>Swings the z rotation vibrato times around where it was, fading out, and ends there.</summary>
        public static Tweener DOShakeRotation(this Transform target, float duration, float strength = 90, int vibrato = 10, float randomness = 90, bool fadeOut = true) =>
            new Tweener(duration, () =>
            {
                // This stub ignores randomness and swings only the z axis, on a fixed sine, unlike
                // DOTween, whose shake picks random directions.
                Vector3 start = target.localEulerAngles;
                return e => target.localEulerAngles = start + new Vector3(0, 0,
                    strength * (float)Math.Sin(e * vibrato * 2 * Math.PI) * (fadeOut ? 1 - e : 1));
            }).SetEase(Ease.Linear);

        static Color Alpha(Color c, float a) => new Color(c.r, c.g, c.b, a);
    }
}
