using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Full-screen black panel: fades in, runs the caller's action while the screen is black, and
/// fades back out when asked. It blocks clicks while it shows.
/// </summary>
public class BlackScreenCtrl : MonoBehaviour
{
    public static BlackScreenCtrl Instance;

    private CanvasGroup canvasGroup;
    private Text text;

    /// <summary>
    /// Registers this panel as the scene's black screen. A scene opens black and fades in.
    /// </summary>
    public void Init()
    {
        Instance = this;
        canvasGroup = GetComponent<CanvasGroup>();
        text = GetComponentInChildren<Text>(true);
        text.text = string.Empty;
        gameObject.SetActive(true);
        canvasGroup.alpha = 1;
        canvasGroup.blocksRaycasts = true;
        FadeOut(StaticData.blackScreenFadingTime);
    }

    /// <summary>
    /// Fades to black over the duration, then runs the action; the screen stays black.
    /// </summary>
    public void ShowBlackScreen_NoText(float duration, Action action)
    {
        FadeIn(string.Empty, duration, action);
    }

    /// <summary>
    /// Fades to black, runs the action, stays black for the duration, then fades back out when
    /// fadeBack is set.
    /// </summary>
    public void ShowBlackScreen_NoText(bool fadeBack, float duration, float fadingTime, Action action)
    {
        FadeIn(string.Empty, fadingTime, () =>
        {
            // Started before the action, so a black screen the action shows replaces it.
            if (fadeBack)
            {
                StartCoroutine(FadeOutAfter(duration, fadingTime));
            }
            action?.Invoke();
        });
    }

    /// <summary>
    /// Fades to black with the text, holds it for the duration, then runs the action.
    /// </summary>
    public void ShowBlackScreen_WithText(float duration, float fadingTime, string content, Action action)
    {
        FadeIn(content, fadingTime, () =>
        {
            StartCoroutine(RunAfter(duration, action));
        });
    }

    private void FadeIn(string content, float fadingTime, Action onBlack)
    {
        gameObject.SetActive(true);
        StopAllCoroutines();
        canvasGroup.DOKill();
        canvasGroup.blocksRaycasts = true;
        text.text = content;
        canvasGroup.DOFade(1, fadingTime).SetUpdate(true).OnComplete(() => onBlack?.Invoke());
    }

    private void FadeOut(float fadingTime)
    {
        canvasGroup.DOFade(0, fadingTime).SetUpdate(true).OnComplete(() =>
        {
            text.text = string.Empty;
            canvasGroup.blocksRaycasts = false;
            gameObject.SetActive(false);
        });
    }

    private IEnumerator FadeOutAfter(float duration, float fadingTime)
    {
        yield return new WaitForSeconds(duration);
        FadeOut(fadingTime);
    }

    private IEnumerator RunAfter(float duration, Action action)
    {
        yield return new WaitForSeconds(duration);
        action?.Invoke();
    }
}
