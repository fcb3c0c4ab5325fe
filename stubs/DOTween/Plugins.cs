// A plain stand-in for DOTween written for this headless build: the plugins that compute a
// tween's value (plain interpolation, punch, and the spiral).
using System;
using DG.Tweening.Plugins.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening.Plugins.Options
{
    public struct NoOptions { }

    public struct PunchOptions { public int vibrato; public float elasticity; }

    public enum SpiralMode { Expand, ExpandAndShrink }

    public struct SpiralOptions
    {
        public SpiralMode mode;
        public float speed, frequency, depth;
        public bool snapping;
    }
}

namespace DG.Tweening.Plugins.Core
{
    /// <summary>Computes a tween's value. easedPosition is the eased 0..1 progress; done is true
    /// on the last step.</summary>
    public abstract class ABSTweenPlugin<T1, T2, TPlugOptions> where TPlugOptions : struct
    {
        public abstract T1 Evaluate(TPlugOptions options, T1 startValue, T2 endValue, float elapsed, float duration,
            float easedPosition, bool done);
    }

    /// <summary>Unclamped interpolation from start to end (Back eases overshoot); the last step
    /// writes exactly the end value.</summary>
    internal sealed class LerpPlugin<T> : ABSTweenPlugin<T, T, NoOptions>
    {
        readonly Func<T, T, float, T> lerp;
        internal LerpPlugin(Func<T, T, float, T> lerp) { this.lerp = lerp; }

        public override T Evaluate(NoOptions options, T startValue, T endValue, float elapsed, float duration, float easedPosition, bool done)
            => done ? endValue : lerp(startValue, endValue, easedPosition);
    }

    internal static class StockPlugins
    {
        internal static readonly LerpPlugin<float> FloatLerp = new LerpPlugin<float>((a, b, t) => a + (b - a) * t);
        internal static readonly LerpPlugin<float> SnappedFloatLerp = new LerpPlugin<float>((a, b, t) => Mathf.Round(a + (b - a) * t));
        internal static readonly LerpPlugin<Color> ColorLerp = new LerpPlugin<Color>((a, b, t) => a + (b - a) * t);
        internal static readonly LerpPlugin<Vector3> Vector3Lerp = new LerpPlugin<Vector3>((a, b, t) => a + (b - a) * t);
        internal static readonly LerpPlugin<Vector3> SnappedVector3Lerp = new LerpPlugin<Vector3>((a, b, t) => Snap(a + (b - a) * t));
        internal static readonly PunchPlugin Punch = new PunchPlugin();

        internal static Vector3 Snap(Vector3 v) => new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z));
    }

    /// <summary>Shakes around the start value by the punch vector: start + punch * sin(pi * vibrato * p) * (1 - p),
    /// with the swings below the start scaled by elasticity; ends exactly at the start value.</summary>
    internal sealed class PunchPlugin : ABSTweenPlugin<Vector3, Vector3, PunchOptions>
    {
        public override Vector3 Evaluate(PunchOptions o, Vector3 startValue, Vector3 punch, float elapsed, float duration, float easedPosition, bool done)
        {
            if (done) return startValue;
            float f = Mathf.Sin(Mathf.PI * o.vibrato * easedPosition) * (1 - easedPosition);
            if (f < 0) f *= o.elasticity;
            return startValue + punch * f;
        }
    }
}

namespace DG.Tweening.Plugins
{
    /// <summary>
    /// Moves from the start position along a spiral around the axis (the tween's end value,
    /// normalized), in the plane perpendicular to it. With e the elapsed time in seconds (the ease
    /// is not applied): the angle is frequency * e radians; the radius is speed * e (Expand), or
    /// speed * min(e, duration - e) (ExpandAndShrink: grows for the first half, back to 0 at the
    /// end); the position also moves depth * e along the axis. Snapping rounds each coordinate.
    /// </summary>
    public class SpiralPlugin : ABSTweenPlugin<Vector3, Vector3, SpiralOptions>
    {
        static SpiralPlugin instance;

        public static SpiralPlugin Get() => instance ?? (instance = new SpiralPlugin());

        public override Vector3 Evaluate(SpiralOptions o, Vector3 startValue, Vector3 endValue, float elapsed, float duration,
            float easedPosition, bool done)
        {
            Vector3 axis = endValue.normalized;
            Vector3 u = Vector3.Cross(axis, Mathf.Abs(axis.y) < 0.99f ? Vector3.up : Vector3.right).normalized;
            Vector3 v = Vector3.Cross(axis, u);
            float radius = o.speed * (o.mode == SpiralMode.Expand ? elapsed : Mathf.Min(elapsed, duration - elapsed));
            float angle = o.frequency * elapsed;
            Vector3 p = startValue + (u * Mathf.Cos(angle) + v * Mathf.Sin(angle)) * radius + axis * (o.depth * elapsed);
            return o.snapping ? StockPlugins.Snap(p) : p;
        }
    }
}
