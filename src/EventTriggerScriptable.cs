/*
 * Bridges Unity EventSystem pointer callbacks to Actions supplied from code, so scripts such as
 * StatUI can attach click, enter, exit and down behavior to a UI element without their own handler
 * classes.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class EventTriggerScriptable : MonoBehaviour, IPointerClickHandler,IPointerEnterHandler,IPointerExitHandler,IPointerDownHandler
{
    private Action pointerEnter, pointerExit, pointerClick,pointerDown;
    /// <summary>
    /// Each setter replaces the stored Action; a null argument is ignored and the previous handler
    /// is kept.
    /// </summary>
    public void SetEnterAction(Action action)
    {
        if (action != null) pointerEnter = action;
    }

    public void SetExitAction(Action action)
    {
        if (action != null) pointerExit = action;
    }

    public void SetClickAction(Action action)
    {
        if (action != null) pointerClick = action;
    }

    public void SetPointerDownAction(Action action)
    {
        if (action != null) pointerDown = action;
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        if (pointerExit != null) pointerExit();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (pointerClick != null) pointerClick();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (pointerEnter != null) pointerEnter();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (pointerDown != null) pointerDown();
    }
}
