// A plain stand-in for DOTween written for this headless build: tweens interpolate on the
// simulated frame loop, which calls DOTween.Tick once per frame.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// This stub defines only nine eases, while DOTween's Ease enum has many more, so code using
    /// any other ease name will not compile here.
    /// </summary>
    public enum Ease { Linear, InQuad, OutQuad, InCubic, OutCubic, InQuint, InBack, OutBack, InOutBack }

    /// <summary>A running tween. Its state is driven by DOTween.Tick.</summary>
    public abstract class Tween
    {
        internal object target;
        internal bool isIndependentUpdate;
        internal bool autoKill = true;
        internal Ease easeType = Ease.OutQuad;
        internal float duration, elapsed;
        internal bool active = true, started, completed;
        internal TweenCallback onUpdate, onComplete;

        internal abstract void Startup(); // reads the start value from the getter
        internal abstract void Apply();   // writes the value for the current elapsed time
    }

    public abstract class Tweener : Tween { }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        public static TweenerCore<float, float, NoOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return To(StockPlugins.FloatLerp, getter, setter, endValue, duration);
        }

        public static TweenerCore<T1, T2, TPlugOptions> To<T1, T2, TPlugOptions>(ABSTweenPlugin<T1, T2, TPlugOptions> plugin,
            DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration) where TPlugOptions : struct
        {
            var t = new TweenerCore<T1, T2, TPlugOptions>
            {
                plugin = plugin, getter = getter, setter = setter, endValue = endValue, duration = duration
            };
            tweens.Add(t);
            return t;
        }

        /// <summary>Kills every tween whose target is the given object; returns how many.</summary>
        public static int Kill(object target, bool complete = false)
        {
            // Matches tweens only by target, whereas DOTween's Kill also matches a tween's id,
            // which this stub has no way to set.
            int n = 0;
            foreach (var t in tweens.ToArray())
                if (t.active && ReferenceEquals(t.target, target)) { t.Kill(complete); n++; }
            return n;
        }

        /// <summary>Kills every tween; returns how many.</summary>
        public static int KillAll(bool complete = false)
        {
            var all = tweens.ToArray();
            foreach (var t in all) t.Kill(complete);
            return all.Length;
        }

        /// <summary>Advances every active tween; called by the frame loop once per frame.</summary>
        internal static void Tick(float deltaTime, float unscaledDeltaTime)
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.active) continue;
                if (t.target is UnityEngine.Object o && o == null) { Remove(t); continue; }
                if (t.completed) continue; // kept alive by SetAutoKill(false)
                try
                {
                    if (!t.started) { t.started = true; t.Startup(); }
                }
                catch (Exception e) { UnityEngine.Debug.LogException(e); Remove(t); continue; }
                t.elapsed += t.isIndependentUpdate ? unscaledDeltaTime : deltaTime;
                bool done = t.elapsed + 1e-5f >= t.duration; // float sums of frame lengths fall just short
                if (done) t.elapsed = t.duration;
                Safe(t.Apply);
                Safe(t.onUpdate);
                if (!done) continue;
                t.completed = true;
                Safe(t.onComplete);
                if (t.autoKill) Remove(t);
            }
        }

        internal static void Remove(Tween t)
        {
            t.active = false;
            tweens.Remove(t);
        }

        internal static void Safe(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception e) { UnityEngine.Debug.LogException(e); }
        }

        internal static float Evaluate(Ease ease, float t)
        {
            const float s = 1.70158f, s2 = s * 1.525f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InQuad: return t * t;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: t -= 1; return t * t * t + 1;
                case Ease.InQuint: return t * t * t * t * t;
                case Ease.InBack: return t * t * ((s + 1) * t - s);
                case Ease.OutBack: t -= 1; return t * t * ((s + 1) * t + s) + 1;
                case Ease.InOutBack:
                    t *= 2;
                    if (t < 1) return 0.5f * (t * t * ((s2 + 1) * t - s2));
                    t -= 2; return 0.5f * (t * t * ((s2 + 1) * t + s2) + 2);
                default: return -t * (t - 2); // OutQuad, DOTween's default ease
            }
        }
    }

    /// <summary>Chaining settings; each returns the tween with its own type.</summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.easeType = ease; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.isIndependentUpdate = isIndependentUpdate; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class TweenExtensions
    {
        /// <summary>Removes the tween; with complete, first jumps to its end and fires OnComplete.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active) return;
            if (complete && !t.completed)
            {
                try
                {
                    if (!t.started) { t.started = true; t.Startup(); }
                    t.elapsed = t.duration;
                    t.Apply();
                }
                catch (Exception e) { UnityEngine.Debug.LogException(e); }
                t.completed = true;
                DOTween.Safe(t.onComplete);
            }
            DOTween.Remove(t);
        }

        public static bool IsActive(this Tween t) => t != null && t.active;
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>A tween of a T1 value towards a T2 end value, computed by a plugin.</summary>
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        public TPlugOptions plugOptions;
        internal ABSTweenPlugin<T1, T2, TPlugOptions> plugin;
        internal DOGetter<T1> getter;
        internal DOSetter<T1> setter;
        internal T1 startValue;
        internal T2 endValue;

        internal TweenerCore() { }

        internal override void Startup() { startValue = getter(); }

        internal override void Apply()
        {
            bool done = elapsed >= duration;
            float eased = done ? 1f : DOTween.Evaluate(easeType, elapsed / duration);
            setter(plugin.Evaluate(plugOptions, startValue, endValue, elapsed, duration, eased, done));
        }
    }
}
