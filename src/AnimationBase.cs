/*
 * Runs UI animations on one shared component, using coroutines and DOTween tweens. It can flicker
 * arrays of Images, Texts or GameObjects, fan up to six hexagon tiles out around a core tile and
 * fold them back, slide a panel to or from a screen or canvas edge, and unfold a menu list one
 * item at a time. Each public method works out target positions, then either starts a coroutine on
 * this component or snaps the objects into place and runs the callback at once. The canvasScaler
 * field is filled once, from the first transform any method receives, and every later call reuses
 * it. All animated objects are therefore taken to share that canvas's scale.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// The coroutines run on this component, so they stop if its GameObject is deactivated or destroyed
/// part way through an animation.
/// </summary>
public class AnimationBase : Singleton<AnimationBase>
{
    /// <summary>
    /// Looked up lazily from the parent chain of whichever transform arrives first, and never
    /// refreshed. Its transform's localScale turns canvas-unit sizes and offsets into world-space
    /// distances in HoneyCombShapeExpandAnim, SlideInOrOut and ExpandlistCo.
    /// </summary>
    private CanvasScaler canvasScaler;
    public AnimationBase()
    { }
    protected override void Awake()
    {
        base.Awake();
    }
    /// <summary>
    /// 单个image闪动
    /// </summary>
    public void ObjectFlicker(Image[] images, bool isShow = true, Action action = null)
    {
        // Returns at once, while the flicker runs over the following frames. Calling it again
        // before the flicker ends starts a second coroutine that toggles the same images at the
        // same time.
        StartCoroutine(ObjectFlicker_IE(images, isShow, action));
    }

    /// <summary>
    /// 协程
    /// </summary>
    private IEnumerator ObjectFlicker_IE(Image[] images, bool isShow = true, Action action = null)
    {
        // Ten passes, 0.02 s apart, with the state flipping each pass. Passes 0, 2, 4, 6 and 8
        // hide the images and passes 1, 3, 5, 7 and 9 show them, so the loop ends with everything
        // shown. The whole flicker takes about 0.2 s of scaled time.
        int frequency = 10;
        int counter = 0;
        bool isOn = true;
        while (counter < frequency)
        {
            for (int i = 0; i < images.Length; i++)
            {
                if (isOn)
                {
                    images[i].enabled = false;
                }
                else
                {
                    images[i].enabled = true;
                }
            }
            counter++;
            isOn = !isOn;
            // WaitForSeconds uses scaled time, so with Time.timeScale at 0 the flicker stalls here
            // and the callback never runs.
            yield return new WaitForSeconds(0.02f);
        }
        // The final visibility is forced to isShow, so the caller gets the requested state
        // whatever the parity of the toggle count.
        for (int i = 0; i < images.Length; i++)
        {
            images[i].enabled = isShow;
        }
        // Runs only after the final state is applied, so the callback sees the images at their
        // requested visibility.
        if (action != null)
        {
            action();
        }
    }

    /// <summary>
    /// 多个Text闪动
    /// </summary>
    public void ObjectFlicker(Text[] texts, bool isShow = true, Action action = null)
    {
        StartCoroutine(ObjectFlicker_IE(texts, isShow, action));
    }

    /// <summary>
    /// 协程
    /// </summary>
    private IEnumerator ObjectFlicker_IE(Text[] texts, bool isShow = true, Action action = null)
    {
        // Same ten-pass, 0.02 s pattern as the Image overload, but it toggles Text.enabled
        // instead.
        int frequency = 10;
        int counter = 0;
        bool isOn = true;
        while (counter < frequency)
        {
            for (int i = 0; i < texts.Length; i++)
            {
                if (isOn)
                {
                    texts[i].enabled = false;
                }
                else
                {
                    texts[i].enabled = true;
                }
            }
            counter++;
            isOn = !isOn;
            yield return new WaitForSeconds(0.02f);
        }
        for (int i = 0; i < texts.Length; i++)
        {
            texts[i].enabled = isShow;
        }
        if (action != null)
        {
            action();
        }
    }

    /// <summary>
    /// GameObject闪动
    /// </summary>
    public void ObjectFlicker(GameObject[] gos, bool isShow = true, Action action = null)
    {
        StartCoroutine(ObjectFlicker_IE(gos, isShow, action));
    }

    /// <summary>
    /// 协程
    /// </summary>
    private IEnumerator ObjectFlicker_IE(GameObject[] gos, bool isShow = true, Action action = null)
    {
        // Seven passes, an odd count. Passes 0, 2, 4 and 6 deactivate the objects, so the loop
        // ends with them inactive before the loop below forces them to isShow.
        int frequency = 7;
        int counter = 0;
        bool isOn = true;
        while (counter < frequency)
        {
            for (int i = 0; i < gos.Length; i++)
            {
                if (isOn)
                {
                    gos[i].SetActive(false);
                }
                else
                {
                    gos[i].SetActive(true);
                }
            }
            counter++;
            isOn = !isOn;
            // Each wait lasts at least one frame. At 60 fps the seven passes take about seven
            // frames rather than 0.07 s.
            yield return new WaitForSeconds(0.01f);
        }
        for (int i = 0; i < gos.Length; i++)
        {
            gos[i].SetActive(isShow);
        }
        if (action != null)
        {
            action();
        }
    }

    /// <summary>
    /// 六边形集合由小往外一环一环扩散的动效
    /// </summary>
    /// <param name="outsideShapes">比core大一圈的形状，目前写死为六个依次向外扩散,如果需要其他支持，还需要更改此函数</param>
    /// <param name="durationPerExpand">当isChildShining时可以不用填，当isChildShining为true时，可填</param>
    /// <param name="durationBetween">isChildShining=True:闪光一次的时间,等于0:每两个方块出现的时间</param>
    /// <param name="scaleTune">调整因变长差异造成的间距问题</param>
    /// <param name="isSharpEdgeUp">六边形的尖顶是否朝上</param>
    /// <param name="spacing">每个大格子之间的间距</param>
    public void HoneyCombShapeExpandAnim(Transform core, List<Transform> outsideShapes, float durationPerExpand, float durationBetween, float scaleTune, bool isSharpEdgeUp, float spacing, Action action = null, bool isChildShining = false, bool isNeedAnim = true)
    {
        // parameterForPosition ends up as the hexagon's apothem, the distance from its centre to
        // the middle of a side. Two neighbouring hexagons' centres are therefore twice this plus
        // spacing apart. count acts only as a flag that the layout can be built.
        float parameterForPosition = 0;
        int count = 0;
        // An approximation of the square root of 3, used both for the apothem and for the
        // 60-degree neighbour offsets.
        float sqrt3 = 1.73205f;
        if (canvasScaler == null)
        {
            canvasScaler = core.GetComponentInParent<CanvasScaler>();
        }
        // This scale is multiplied into the offsets below, so that canvas-unit distances match the
        // world-space position of core.
        Vector2 scale = canvasScaler.transform.localScale;
        // A pointed-top hexagon spans vertex to vertex along y, and a flat-top one along x. Half
        // that span is the circumradius.
        if (isSharpEdgeUp)
        {
            parameterForPosition = core.GetComponent<RectTransform>().sizeDelta.y / 2;
        }
        else
        {
            parameterForPosition = core.GetComponent<RectTransform>().sizeDelta.x / 2;
        }
        // The apothem is the circumradius times sqrt3 over 2. For example, a pointed-top core with
        // sizeDelta.y 100 gives 50 / 2 * 1.73205 ≈ 43.30, so neighbours sit 86.60 + spacing apart.
        parameterForPosition = parameterForPosition / 2 * sqrt3;
        // Only 1 to 6 shapes are laid out. With zero or more than six, the loop below still snaps
        // every shape onto the core and resets its scale, but no positions are computed and action
        // is never called.
        if (outsideShapes.Count > 0 && outsideShapes.Count <= 6)
        {
            count = 1;
        }
        else
        {
            Debug.Log("HoneyCombShapeExpandAnim function has not built for so many honeycombs");
        }
        // The foreach casts each Transform to RectTransform, so every entry must really be one or
        // this throws. Resetting localScale to one also fixes the size that ExpandCo later grows
        // each tile back to.
        foreach (RectTransform item in outsideShapes)
        {
            item.transform.position = core.transform.position;
            item.transform.localScale = Vector3.one;
        }
        if (count == 1)
        {
            // Six neighbour offsets at distance d = apothem * 2 + spacing, and outsideShapes[i]
            // takes offset i. With the pointed top up they run clockwise from upper-right: (d/2,
            // d√3/2), (d, 0) and so on. With a flat top they run clockwise from straight up. With
            // spacing 4 and the 43.30 apothem, d = 90.60 and the first pointed-top offset is
            // (45.30, 78.46).
            Vector2[] position;
            if (isSharpEdgeUp)
            {
                position = new Vector2[] { new Vector2((parameterForPosition * 2 + spacing) / 2, (parameterForPosition * 2 + spacing) / 2 * sqrt3), new Vector2(parameterForPosition * 2 + spacing, 0), new Vector2((parameterForPosition * 2 + spacing) / 2, -(parameterForPosition * 2 + spacing) / 2 * sqrt3), new Vector2(-(parameterForPosition * 2 + spacing) / 2, -(parameterForPosition * 2 + spacing) / 2 * sqrt3), new Vector2(-(parameterForPosition * 2 + spacing), 0), new Vector2(-(parameterForPosition * 2 + spacing) / 2, (parameterForPosition * 2 + spacing) / 2 * sqrt3) };
            }
            else
            {
                position = new Vector2[] { new Vector2(0, parameterForPosition * 2 + spacing), new Vector2((parameterForPosition * 2 + spacing) / 2 * sqrt3, (parameterForPosition * 2 + spacing) / 2), new Vector2((parameterForPosition * 2 + spacing) / 2 * sqrt3, -(parameterForPosition * 2 + spacing) / 2), new Vector2(0, -(parameterForPosition * 2 + spacing)), new Vector2(-(parameterForPosition * 2 + spacing) / 2 * sqrt3, -(parameterForPosition * 2 + spacing) / 2), new Vector2(-(parameterForPosition * 2 + spacing) / 2 * sqrt3, (parameterForPosition * 2 + spacing) / 2) };
            }
            // scaleTune stretches every offset by the same factor, so 1.05 moves each tile 5%
            // further from the core without changing the ring's shape.
            for (int i = 0; i < position.Length; i++)
            {
                position[i] = position[i] * scaleTune;
            }
            for (int i = 0; i < position.Length; i++)
            {
                // Converts to world space by applying the canvas scale and adding the core's world
                // position. The result is a Vector2, so each tile's z becomes 0 when it is
                // assigned or tweened.
                position[i] = new Vector2(position[i].x * scale.x + core.position.x, position[i].y * scale.y + core.position.y);
            }
            if (isNeedAnim)
            {
                StartCoroutine(ExpandCo(position, outsideShapes, durationPerExpand, durationBetween, action, isChildShining));
            }
            else
            {
                // count is 1 here, so there are at most six shapes and position[i] stays in range.
                for (int i = 0; i < outsideShapes.Count; i++)
                {
                    outsideShapes[i].transform.position = position[i];
                }
                if (action != null)
                {
                    action();
                }
            }
        }
    }
    //单个六边形生成的协程动画
    private IEnumerator ExpandCo(Vector2[] targetPos, List<Transform> outsideShapes, float durationPerExpand, float durationBetween, Action action, bool isChildShining = false)
    {
        // The tiles start durationBetween apart in scaled time. Each one moves out from the core
        // with OutCubic while growing from zero with OutBack overshoot. The callback is tied only
        // to the last tile's move, so it fires about (n - 1) * durationBetween + durationPerExpand
        // after the start.
        for (int i = 0; i < outsideShapes.Count; i++)
        {
            Image shinningimage = null;
            if (isChildShining)
            {
                // When shining, each tile's first child must carry an Image. It is set fully
                // transparent, then fades to white over a third of durationBetween.
                shinningimage = outsideShapes[i].GetChild(0).GetComponent<Image>();
                shinningimage.color = new Color(1, 1, 1, 0);
                shinningimage.DOColor(Color.white, durationBetween / 3);
            }
            if (i != outsideShapes.Count - 1)
            {
                outsideShapes[i].DOMove(targetPos[i], durationPerExpand).SetEase(Ease.OutCubic).SetAutoKill(true);
            }
            else
            {
                outsideShapes[i].DOMove(targetPos[i], durationPerExpand).SetEase(Ease.OutCubic).SetAutoKill(true).OnComplete(() => { if (action != null) { action(); } });
            }
            // This reads the one set by the caller, so every tile ends at scale one after growing
            // from zero.
            Vector3 tmpScale = outsideShapes[i].localScale;
            outsideShapes[i].localScale = Vector3.zero;
            outsideShapes[i].DOScale(tmpScale, durationPerExpand).SetAutoKill(true).SetEase(Ease.OutBack);
            if (isChildShining)
            {
                // The shine pulse splits durationBetween into a third fading in and two thirds
                // fading out. For example, 0.3 s gives 0.1 s in and 0.2 s out, so the stagger
                // between tiles is the same as without shining.
                yield return new WaitForSeconds(durationBetween / 3);
                shinningimage.DOColor(new Color(1, 1, 1, 0), durationBetween * 2 / 3);
                yield return new WaitForSeconds(durationBetween * 2 / 3);
            }
            else
            {
                yield return new WaitForSeconds(durationBetween);
            }
        }
    }

    /// <summary>
    /// 六边形集合收回到core中心的动效
    /// </summary>
    public void HoneyCombShapeFoldAnim(Transform core, List<Transform> outsideShapes, float durationPerExpand, float durationBetween, bool isNeedAnim = true, Action action = null)
    {
        // Without animation, the tiles snap to the core and the callback is invoked at once.
        if (!isNeedAnim)
        {
            foreach (var item in outsideShapes)
            {
                item.transform.position = core.transform.position;
            }
            if (action != null)
            {
                action();
            }
        }
        else
        {
            StartCoroutine(HoneyCombShapeFoldAnimCo(core, outsideShapes, durationPerExpand, durationBetween, action));
        }
    }
    /// <summary>
    /// Starts each tile's move back to the core durationBetween apart. DOMove fixes its end value
    /// when the tween is created, so a core that moves afterwards is not followed. Scale is left as
    /// it is. With an empty list the loop never runs and action is never called.
    /// </summary>
    private IEnumerator HoneyCombShapeFoldAnimCo(Transform core, List<Transform> outsideShapes, float durationPerExpand, float durationBetween, Action action = null)
    {
        for (int i = 0; i < outsideShapes.Count; i++)
        {
            if (i != outsideShapes.Count - 1)
            {
                // Only the last tile carries the callback, so action fires when its move ends,
                // about (n - 1) * durationBetween + durationPerExpand after the start.
                outsideShapes[i].DOMove(core.position, durationPerExpand).SetEase(Ease.OutCubic).SetAutoKill(true);
            }
            else
            {
                if (action != null)
                {
                    outsideShapes[i].DOMove(core.position, durationPerExpand).SetEase(Ease.OutCubic).SetAutoKill(true).OnComplete(() =>
                    {
                        action();

                    });
                }
                else
                {
                    outsideShapes[i].DOMove(core.position, durationPerExpand).SetEase(Ease.OutCubic).SetAutoKill(true);
                }
            }

            // The wait also runs after the last tile, so the coroutine ends durationBetween after
            // the final tween starts, separately from when the callback fires.
            yield return new WaitForSeconds(durationBetween);
        }
    }


    public enum SlideType { Left, Right, Up, Down }
    /// <summary>
    /// 滑入滑出动画，只针对平面ui
    /// </summary>
    public void SlideInOrOut(SlideType slideType, bool isOut, Transform transform, float duration, Action action = null, bool InBackSlideMode = true)
    {
        // The code treats world positions as screen pixels. width and height come from sizeDelta,
        // which equals the element's size only when its anchors meet at one point.
        float width = transform.GetComponent<RectTransform>().sizeDelta.x;
        float height = transform.GetComponent<RectTransform>().sizeDelta.y;
        Vector2 endPos = Vector2.zero;
        // Integer division, so on an odd screen size the centre is rounded down by half a pixel.
        Vector2 screenCentre = new Vector2(Screen.width / 2, Screen.height / 2);
        if (canvasScaler == null)
        {
            canvasScaler = transform.GetComponentInParent<CanvasScaler>();
        }
        Vector2 scale = canvasScaler.transform.localScale;
        switch (slideType)
        {
            case SlideType.Left:
                if (isOut)
                {
                    // -Screen.width / 2 and screenCentre.x cancel, leaving x = -width / 2 *
                    // scale.x. For example, width 400 at scale 0.5 gives x = -100, which puts the
                    // element's right edge on the screen's left edge. The in position, +100, puts
                    // its left edge on that screen edge.
                    endPos = new Vector2(-Screen.width / 2 - width / 2 * scale.x + screenCentre.x, transform.position.y);
                }
                else
                {
                    endPos = new Vector2(-Screen.width / 2 + width / 2 * scale.x + screenCentre.x, transform.position.y);
                }
                break;
            case SlideType.Right:
                if (isOut)
                {
                    // Works out to Screen.width plus half the scaled width. On a 1920-wide screen
                    // with the same element this gives 2020 out and 1820 in.
                    endPos = new Vector2(Screen.width / 2 + width / 2 * scale.x + screenCentre.x, transform.position.y);
                }
                else
                {
                    endPos = new Vector2(Screen.width / 2 - width / 2 * scale.x + screenCentre.x, transform.position.y);
                }
                break;
            case SlideType.Up:
                if (isOut)
                {
                    endPos = new Vector2(transform.position.x, Screen.height / 2 + height / 2 * scale.y + screenCentre.y);
                }
                else
                {
                    endPos = new Vector2(transform.position.x, Screen.height / 2 - height / 2 * scale.y + screenCentre.y);
                }
                break;
            case SlideType.Down:
                if (isOut)
                {
                    endPos = new Vector2(transform.position.x, -Screen.height / 2 - height / 2 * scale.y + screenCentre.y);
                }
                else
                {
                    endPos = new Vector2(transform.position.x, -Screen.height / 2 + height / 2 * scale.y + screenCentre.y);
                }
                break;
            default:
                break;
        }
        // SetUpdate(true) runs the tween on unscaled time, so a slide still plays while
        // Time.timeScale is 0. Ease.InBack pulls back a little before moving, and the other mode
        // uses DOTween's default ease.
        if (action != null)
        {
            if (InBackSlideMode)
            {
                transform.DOMove(endPos, duration, false).SetUpdate(true).SetAutoKill(true).SetEase(Ease.InBack).OnComplete(() => { action(); });
            }
            else
            {
                transform.DOMove(endPos, duration, false).SetUpdate(true).SetAutoKill(true).OnComplete(() => { action(); });
            }

        }
        else
        {

            if (InBackSlideMode)
            {
                transform.DOMove(endPos, duration, false).SetUpdate(true).SetAutoKill(true).SetEase(Ease.InBack);
            }
            else
            {
                transform.DOMove(endPos, duration, false).SetUpdate(true).SetAutoKill(true);
            }
        }
    }
    /// <summary>
    /// Works in the parent's local units, taking the canvas RectTransform's sizeDelta as the canvas
    /// size. endPos lands on a canvas edge only when the parent's local space matches the canvas's,
    /// for example for a direct child of the canvas.
    /// </summary>
    public void SlideInOrOut_CameraOverlay(SlideType slideType, bool isOut, Transform transform, float duration, Action action = null, bool InBackSlideMode = true)
    {
        float width = transform.GetComponent<RectTransform>().sizeDelta.x;
        float height = transform.GetComponent<RectTransform>().sizeDelta.y;
        Vector2 endPos = Vector2.zero;
        if (canvasScaler == null)
        {
            canvasScaler = transform.GetComponentInParent<CanvasScaler>();
        }
        // This is the canvas size in canvas units, so no canvas scale factor is applied here,
        // unlike SlideInOrOut.
        Vector2 canvasSize = canvasScaler.GetComponent<RectTransform>().sizeDelta;
        switch (slideType)
        {
            case SlideType.Left:
                if (isOut)
                {
                    endPos = new Vector2(-canvasSize.x / 2 - width / 2, transform.localPosition.y);
                }
                else
                {
                    endPos = new Vector2(-canvasSize.x / 2 + width / 2, transform.localPosition.y);
                }
                break;
            case SlideType.Right:
                if (isOut)
                {
                    endPos = new Vector2(canvasSize.x / 2 + width / 2, transform.localPosition.y);
                }
                else
                {
                    endPos = new Vector2(canvasSize.x / 2 - width / 2, transform.localPosition.y);
                }
                break;
            case SlideType.Up:
                Debug.Log(height + "  " + canvasSize.y);
                if (isOut)
                {
                    // For example, a 1920-high canvas and a 300-high panel give y = 960 + 150 =
                    // 1110 out, which puts the panel's bottom edge on the canvas top. The in
                    // position, 810, puts its top edge there.
                    endPos = new Vector2(transform.localPosition.x, canvasSize.y / 2 + height / 2);
                }
                else
                {
                    endPos = new Vector2(transform.localPosition.x, canvasSize.y / 2 - height / 2);
                }
                break;
            case SlideType.Down:
                if (isOut)
                {
                    endPos = new Vector2(transform.localPosition.x, -canvasSize.y / 2 - height / 2);
                }
                else
                {
                    endPos = new Vector2(transform.localPosition.x, -canvasSize.y / 2 + height / 2);
                }
                break;
            default:
                break;
        }
        if (action != null)
        {
            if (InBackSlideMode)
            {
                // DOLocalMove is used here because endPos is in the parent's local space, as is
                // the y or x value kept from transform.localPosition.
                transform.DOLocalMove(endPos, duration, false).SetUpdate(true).SetAutoKill(true).SetEase(Ease.InBack).OnComplete(() => { action(); });
            }
            else
            {
                transform.DOLocalMove(endPos, duration, false).SetUpdate(true).SetAutoKill(true).OnComplete(() => { action(); });
            }

        }
        else
        {

            if (InBackSlideMode)
            {
                transform.DOLocalMove(endPos, duration, false).SetUpdate(true).SetAutoKill(true).SetEase(Ease.InBack);
            }
            else
            {
                transform.DOLocalMove(endPos, duration, false).SetUpdate(true).SetAutoKill(true);
            }
        }
    }
    /// <summary>
    /// 菜单的选项依次展开动效
    /// </summary>
    public void ListExpand(Transform core, List<Transform> expandLists, float duration, bool isNeedCore = true, Action action = null, float spacing = 0, bool isVertical = true)
    {
        // A null or empty list returns without calling action. Otherwise every item is hidden
        // first, so none shows before its turn in the coroutine.
        if (expandLists == null || expandLists.Count == 0)
        {
            return;
        }
        foreach (var item in expandLists)
        {
            item.gameObject.SetActive(false);
        }
        StartCoroutine(ExpandlistCo(core, expandLists, duration, isNeedCore, action, spacing, isVertical));
    }
    /// <summary>
    /// The items appear one at a time, each tweening along one axis from the previous item's
    /// current position: downward when vertical, rightward when horizontal. Each tween and each
    /// wait last duration / count, so with duration 0.6 and three items every step takes 0.2 s.
    /// These tweens use scaled time, unlike the slides.
    /// </summary>
    IEnumerator ExpandlistCo(Transform core, List<Transform> expandLists, float duration, bool isNeedCore = true, Action action = null, float spacing = 0, bool isVertical = true)
    {
        float height_core = 0;
        List<float> height_lists = new List<float>();
        float width_core = 0;
        List<float> width_lists = new List<float>();
        // Without the core, its size stays 0 and is never used. In that case the first item stays
        // on the core and the others stack from it.
        if (isVertical)
        {
            if (isNeedCore)
            {
                height_core = core.GetComponent<RectTransform>().sizeDelta.y;
            }
        }
        else
        {
            if (isNeedCore)
            {
                width_core = core.GetComponent<RectTransform>().sizeDelta.x;
            }
        }
        if (canvasScaler == null)
        {
            canvasScaler = core.GetComponentInParent<CanvasScaler>();
        }
        Vector2 scale = canvasScaler.transform.localScale;
        // Sizes are read from sizeDelta in canvas units and scaled per step. Every item starts on
        // the core while still inactive.
        foreach (var item in expandLists)
        {
            if (isVertical)
            {
                height_lists.Add(item.GetComponent<RectTransform>().sizeDelta.y);
            }
            else
            {
                width_lists.Add(item.GetComponent<RectTransform>().sizeDelta.x);
            }
            item.position = core.position;
        }
        var count = expandLists.Count;
        for (int i = 0; i < count; i++)
        {
            // Each item is activated only when its turn comes, so later items stay hidden until
            // then.
            expandLists[i].gameObject.SetActive(true);
            if (i < count - 1)
            {
                if (i == 0)
                {
                    if (isNeedCore)
                    {
                        expandLists[i].transform.position = core.position;
                        if (isVertical)
                        {
                            // The gap is half the core plus half the item plus spacing, in canvas
                            // units. For example, core height 80, item height 60, spacing 10 and
                            // scale.y 0.5 give a target of core.y - (40 + 30 + 10) * 0.5 = core.y
                            // - 40.
                            expandLists[i].DOMoveY(core.position.y - (height_core / 2 + height_lists[0] / 2 + spacing) * scale.y, duration / count);
                        }
                        else
                        {
                            expandLists[i].DOMoveX(core.position.x + (width_core / 2 + width_lists[0] / 2 + spacing) * scale.x, duration / count);
                        }
                    }
                    else
                    {
                        expandLists[i].transform.position = core.position;
                    }

                }
                else
                {
                    // The item starts on the previous one. The wait matches the tween length, so
                    // the previous item is at or near its end point when its position is read.
                    expandLists[i].transform.position = expandLists[i - 1].position;
                    if (isVertical)
                    {
                        expandLists[i].DOMoveY(expandLists[i - 1].position.y - (height_lists[i - 1] / 2 + height_lists[i] / 2 + spacing) * scale.y, duration / count);
                    }
                    else
                    {
                        expandLists[i].DOMoveX(expandLists[i - 1].position.x + (width_lists[i - 1] / 2 + width_lists[i] / 2 + spacing) * scale.x, duration / count);
                    }
                }
                yield return new WaitForSeconds(duration / count);
            }
            else
            {
                // On the last item only its tween carries action, and no wait follows. The
                // coroutine ends here and the callback fires when that final move completes.
                if (i == 0)
                {
                    if (isNeedCore)
                    {
                        expandLists[i].transform.position = core.position;
                        if (action != null)
                        {
                            if (isVertical)
                            {
                                expandLists[i].DOMoveY(core.position.y - (height_core / 2 + height_lists[0] / 2 + spacing) * scale.y, duration / count).OnComplete(() => { action(); });
                            }
                            else
                            {
                                expandLists[i].DOMoveX(core.position.x + (width_core / 2 + width_lists[0] / 2 + spacing) * scale.x, duration / count).OnComplete(() => { action(); });
                            }
                        }
                        else
                        {
                            if (isVertical)
                            {
                                expandLists[i].DOMoveY(core.position.y - (height_core / 2 + height_lists[0] / 2 + spacing) * scale.y, duration / count);
                            }
                            else
                            {
                                expandLists[i].DOMoveX(core.position.x + (width_core / 2 + width_lists[0] / 2 + spacing) * scale.x, duration / count);
                            }
                        }
                    }
                    else
                    {
                        expandLists[i].transform.position = core.position;
                        // With a single item and no core there is no movement, so the callback
                        // runs right away.
                        action?.Invoke();
                    }

                }
                else
                {
                    expandLists[i].transform.position = expandLists[i - 1].position;
                    if (action != null)
                    {
                        if (isVertical)
                        {
                            expandLists[i].DOMoveY(expandLists[i - 1].position.y - (height_lists[i - 1] / 2 + height_lists[i] / 2 + spacing) * scale.y, duration / count).OnComplete(() => { action(); });
                        }
                        else
                        {
                            expandLists[i].DOMoveX(expandLists[i - 1].position.x + (width_lists[i - 1] / 2 + width_lists[i] / 2 + spacing) * scale.x, duration / count).OnComplete(() => { action(); });
                        }
                    }
                    else
                    {
                        if (isVertical)
                        {
                            expandLists[i].DOMoveY(expandLists[i - 1].position.y - (height_lists[i - 1] / 2 + height_lists[i] / 2 + spacing) * scale.y, duration / count);
                        }
                        else
                        {
                            expandLists[i].DOMoveX(expandLists[i - 1].position.x + (width_lists[i - 1] / 2 + width_lists[i] / 2 + spacing) * scale.x, duration / count);
                        }
                    }
                }
            }

        }
    }
}
