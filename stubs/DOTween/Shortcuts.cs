// A plain stand-in for DOTween written for this headless build: the DO... shortcuts the game
// calls on Unity components. Each tween's target is the component it was made on.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static TweenerCore<T, T, NoOptions> Make<T>(object target, LerpPlugin<T> plugin, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration)
            => DOTween.To(plugin, getter, setter, endValue, duration).SetTarget(target);

        static LerpPlugin<Vector3> V(bool snapping) => snapping ? StockPlugins.SnappedVector3Lerp : StockPlugins.Vector3Lerp;
        static LerpPlugin<float> F(bool snapping) => snapping ? StockPlugins.SnappedFloatLerp : StockPlugins.FloatLerp;

        // Transform

        public static TweenerCore<Vector3, Vector3, NoOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => Make(target, V(snapping), () => target.position, x => target.position = x, endValue, duration);

        public static TweenerCore<float, float, NoOptions> DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
            => Make(target, F(snapping), () => target.position.x, x => { var p = target.position; p.x = x; target.position = p; }, endValue, duration);

        public static TweenerCore<float, float, NoOptions> DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => Make(target, F(snapping), () => target.position.y, y => { var p = target.position; p.y = y; target.position = p; }, endValue, duration);

        public static TweenerCore<Vector3, Vector3, NoOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => Make(target, V(snapping), () => target.localPosition, x => target.localPosition = x, endValue, duration);

        public static TweenerCore<float, float, NoOptions> DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
            => Make(target, F(snapping), () => target.localPosition.x, x => { var p = target.localPosition; p.x = x; target.localPosition = p; }, endValue, duration);

        public static TweenerCore<Vector3, Vector3, NoOptions> DOScale(this Transform target, Vector3 endValue, float duration)
            => Make(target, StockPlugins.Vector3Lerp, () => target.localScale, x => target.localScale = x, endValue, duration);

        public static TweenerCore<Vector3, Vector3, NoOptions> DOScale(this Transform target, float endValue, float duration)
            => target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        /// <summary>Shakes localScale around its start by punch, vibrato half-swings, then returns to the start.</summary>
        public static TweenerCore<Vector3, Vector3, PunchOptions> DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            // The shake comes from PunchPlugin as a decaying sine, whereas DOTween builds a punch
            // as a series of waypoints, so in-between scales differ even though both end at the
            // start value.
            var t = DOTween.To(StockPlugins.Punch, () => target.localScale, x => target.localScale = x, punch, duration).SetTarget(target);
            t.plugOptions.vibrato = vibrato;
            t.plugOptions.elasticity = Mathf.Clamp01(elasticity);
            return t;
        }

        // UI: Graphic covers Image and Text

        public static TweenerCore<Color, Color, NoOptions> DOColor(this Graphic target, Color endValue, float duration)
            => Make(target, StockPlugins.ColorLerp, () => target.color, x => target.color = x, endValue, duration);

        public static TweenerCore<float, float, NoOptions> DOFade(this Graphic target, float endValue, float duration)
            => Make(target, StockPlugins.FloatLerp, () => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration);

        public static TweenerCore<float, float, NoOptions> DOFillAmount(this Image target, float endValue, float duration)
            => Make(target, StockPlugins.FloatLerp, () => target.fillAmount, x => target.fillAmount = x, Mathf.Clamp01(endValue), duration);

        public static TweenerCore<float, float, NoOptions> DOFade(this CanvasGroup target, float endValue, float duration)
            => Make(target, StockPlugins.FloatLerp, () => target.alpha, x => target.alpha = x, endValue, duration);

        // Audio

        public static TweenerCore<float, float, NoOptions> DOFade(this AudioSource target, float endValue, float duration)
            => Make(target, StockPlugins.FloatLerp, () => target.volume, x => target.volume = x, Mathf.Clamp01(endValue), duration);

        /// <summary>Kills every tween whose target is this component; returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }
}
