/*
 * Runs the talk panel: it finds its child Text components by path, hands dialog text to the shared
 * TypingAnim instance to be typed out, and shows which of two speakers is talking by dimming the
 * other's name. Init must run before any other member because it fills every field, and it also
 * hides the panel. StartTypingDialog shows the panel again, resets the text and its position,
 * starts typing, and polls each frame until TypingAnim reports the same Text finished, then calls
 * ShowFinishHint. ShowAllContent asks TypingAnim to finish at once and calls the hint one frame
 * later.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class DialogPanelPack : MonoBehaviour
{
    Text leftName;
    Text rightName;
    Text dialog;
    RectTransform ContentBoxTrans;
    float heightOfDialogBox;
    const int linesSize = 3;
    float heightPerLine;
    float initYPosition;
    /// <summary>
    /// Colour for the name of the side not currently speaking.
    /// </summary>
    readonly Color halfAlphaWhiteColor = new(1, 1, 1, 0.3f);
    Tweener dialogContentTweener;

    public void Init()
    {
        leftName = transform.Find("NameHolderLeft").GetComponentInChildren<Text>();
        rightName = transform.Find("NameHolderRight").GetComponentInChildren<Text>();
        dialog = transform.Find("TalkBox/TalkMask/ContentText").GetComponent<Text>();
        ContentBoxTrans = dialog.GetComponent<RectTransform>();
        // For example, a font size of 24 with line spacing 1 gives 24 + 2 * 1 = 26.
        heightPerLine = dialog.fontSize + 2 * dialog.lineSpacing;
        // Captured once so every new line can move the content back to where it started.
        initYPosition = ContentBoxTrans.localPosition.y;
        gameObject.SetActive(false);
        ClearNameShow();
    }
    public void StartTypingDialog(string dialogContent)
    {
        if(dialogContentTweener != null&&dialogContentTweener.IsActive())
        {
            dialogContentTweener.Kill();
        }
        
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        // Moves the content back to its starting height, since a previous line may have moved it.
        ContentBoxTrans.localPosition = new Vector2(0, initYPosition);
        dialog.text = string.Empty;
        // The same dialog Text is later passed to TypingAnim to ask whether typing has finished
        // and to finish it at once.
        TypingAnim.instance.TypeString(dialog, dialogContent,50);
        StartCoroutine(CheckFinish());
    }

    public void ShowAllContent()
    {
        StartCoroutine(ShowAllContentCo());
    }
    IEnumerator ShowAllContentCo()
    {
        TypingAnim.instance.InstanceFinishTyping(dialog);
        // Waits one frame after forcing the text out before showing the hint.
        yield return null;
        ShowFinishHint();
    }

    IEnumerator CheckFinish()
    {
        // Checks once per frame and ends as soon as TypingAnim reports this Text finished.
        while (!IsFinishTyping())
        {
            yield return null;
        }
        ShowFinishHint();
    }
    public bool IsFinishTyping()
    {
        return TypingAnim.instance.IsFinishedTyping(dialog);
    }
    public void ShowFinishHint()
    {
    }
    public void UpdateCharName(string s, bool isLeft)
    {
        // A null or empty name changes neither the text nor the colours of either side.
        if (string.IsNullOrEmpty(s))
        {
            return;
        }
        if (isLeft)
        {
            rightName.color = halfAlphaWhiteColor;
            leftName.color = Color.white;
            leftName.text = s;
        }
        else
        {
            leftName.color = halfAlphaWhiteColor;
            rightName.color = Color.white;
            rightName.text = s;
        }
    }

    /// <summary>
    /// Returns the text shown on that side, which DialogView compares to spot the same speaker
    /// talking again.
    /// </summary>
    public string GetName(bool isLeft)
    {
        if (isLeft)
        {
            return leftName.text;
        }
        else
        {
            return rightName.text;
        }
    }

    public void ClearNameShow()
    {
        // Clears only the text; the dimmed or white colours stay as they were.
        leftName.text = rightName.text = string.Empty;
    }
}
