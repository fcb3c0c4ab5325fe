/*
 * Adds spiral-motion extension methods to Transform and Rigidbody. Each builds a DOTween tween
 * driven by SpiralPlugin, copies the caller's settings into its plugin options and returns it.
 * Both overloads share the same defaults and input guards and differ only in how position is read
 * and written.
 */
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
#pragma warning disable 1591
  public static class DOTweenProShortcuts
  {
    static DOTweenProShortcuts()
    {
      var plugin = new SpiralPlugin();
    }

    #region Transform

    public static Tweener DOSpiral( this Transform target, float duration, Vector3? axis = null,
      SpiralMode mode = SpiralMode.Expand, float speed = 1, float frequency = 10, float depth = 0,
      bool snapping = false )
    {
      // A speed of zero, or one within float tolerance of zero, becomes 1, so a zero never reaches
      // the plugin options.
      if (Mathf.Approximately(speed,0)) speed = 1;
      // A missing axis and Vector3.zero both fall back to Vector3.forward, and the axis is passed
      // as the tween's end value.
      if (axis == null || axis==Vector3.zero) axis = Vector3.forward;

      var t = DOTween.To( SpiralPlugin.Get(),()=>target.localPosition,x=>target.localPosition=x, axis.Value, duration ).SetTarget( target );
      t.plugOptions.mode = mode;
      t.plugOptions.speed = speed;

      t.plugOptions.frequency = frequency;
      t.plugOptions.depth = depth;

      t.plugOptions.snapping = snapping;
      return t;
    }

    #endregion Transform

    #region Rigidbody

    public static Tweener DOSpiral( this Rigidbody target, float duration,
      Vector3? axis = null,
      SpiralMode mode = SpiralMode.Expand, float speed = 1, float frequency = 10, float depth = 0,
      bool snapping = false )
    {
      if (Mathf.Approximately(speed, 0)) speed = 1;
      if (axis == null||axis==Vector3.zero) axis = Vector3.forward;

      // Reads use world position and writes go through MovePosition, where the Transform overload
      // uses localPosition for both.
      var t = DOTween.To( SpiralPlugin.Get(), () => target.position, target.MovePosition, axis.Value, duration ).SetTarget( target );

      t.plugOptions.mode = mode;
      t.plugOptions.speed = speed;

      t.plugOptions.frequency = frequency;
      t.plugOptions.depth = depth;

      t.plugOptions.snapping = snapping;
      return t;
    }

    #endregion Rigidbody
  }
}
