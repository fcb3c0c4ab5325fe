/*
 * Presents dialogue lines with up to two character figures, one on the left and one on the right.
 * Each line goes to DialogPanelPack for typing and names. isHighlightLeftImage picks the side a
 * new speaker takes and flips after each change, so different speakers alternate sides.
 * InitComponent must run first: it finds the children, initialises the panel and wires three
 * choice buttons. UpdateChoosePanel dims both figures and shows the options, and EndofText fades
 * the figures and hides the panel before running its callback.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DialogView : MonoBehaviour
{
    /// <summary>
    /// Three slots set by the caller; button i looks up slot i only when clicked, so a slot can be
    /// replaced after wiring.
    /// </summary>
    public Action[] buttonListener;
    public Transform ChoosePack;
    DialogPanelPack dialogPanelPack;
    Transform CharFigurePack;
    Button[] buttons;
    Text chooseTitle;
    Image leftImage;
    Image rightImage;
    /// <summary>
    /// Side the next new speaker takes; set back to true at init, on narration lines and at the end
    /// of the text.
    /// </summary>
    bool isHighlightLeftImage = false;
    readonly Color halfAlphaColor = new(0.5f,0.5f,0.5f,0.5f);
    // 每句话显示时执行的函数，根据传入的id判断
    public void ShowDialog(int charIndex, string dialog)
    {
        if (!dialogPanelPack.gameObject.activeSelf)
        {
            dialogPanelPack.gameObject.SetActive(true);
        }
        Sprite charLifigure=null;
        StartTypingDialog(dialog);
        // 人名和人物立绘
        if(charIndex < 0)
        {
            // A negative index is a line with no speaker: names are cleared, both figures hidden,
            // and the next speaker starts on the left.
            dialogPanelPack.ClearNameShow();
            rightImage.gameObject.SetActive(false);
            leftImage.gameObject.SetActive(false);
            isHighlightLeftImage = true;
            return;
        }
        // The index is cast to CharName and the member's identifier becomes the shown name, so 0
        // gives the first member; an index with no member gives its number as text.
        string charName = ((CharName)charIndex).ToString();
        // With no SpriteManager instance the sprite stays null.
        if(SpriteManager.Instance!=null)
        {
            charLifigure = SpriteManager.Instance.GetCharChatFig(charIndex);
        }
        // Trace: A first goes left and the flag flips to false; B goes right and it flips to true;
        // A again fails the right-name check and takes the left; A once more finds its name on the
        // left and nothing changes.
        if (isHighlightLeftImage)
        {
            // 如果是左侧的人
            if (rightImage.gameObject.activeSelf&&dialogPanelPack.GetName(false) == charName)
            {
                // nothing to do when the same talking
            }
            else if (!leftImage.gameObject.activeSelf)
            {
                // the first talker
                UpdateImageandName(charLifigure, isHighlightLeftImage, charName);
                // The figure is activated and set to the dim colour right after UpdateImageandName
                // has started its tween to white.
                leftImage.gameObject.SetActive(true);
                leftImage.color = halfAlphaColor;
                // Flipping makes the next different speaker take the other side.
                isHighlightLeftImage = !isHighlightLeftImage;
            }
            else
            {
                UpdateImageandName(charLifigure, isHighlightLeftImage, charName);
                isHighlightLeftImage = !isHighlightLeftImage;
            }
        }
        else
        {
            // Same three cases as the left branch, with the sides swapped.
            if(leftImage.gameObject.activeSelf&&dialogPanelPack.GetName(true) == charName)
            {
                // nothing to do
            }
            else if (!rightImage.gameObject.activeSelf)
            {
                UpdateImageandName(charLifigure, isHighlightLeftImage, charName);
                rightImage.gameObject.SetActive(true);
                rightImage.color = halfAlphaColor;
                isHighlightLeftImage = !isHighlightLeftImage;
            }
            else
            {
                UpdateImageandName(charLifigure, isHighlightLeftImage, charName);
                isHighlightLeftImage = !isHighlightLeftImage;
            }
        }
    }

    public void InitComponent()
    {
        dialogPanelPack = transform.Find("TalkPanelPack").GetComponent<DialogPanelPack>();
        dialogPanelPack.Init();
        ChoosePack = transform.Find("ChoosePanelPack");
        chooseTitle = ChoosePack.Find("Title").GetComponent<Text>();
        // Inactive children are included, and the first three buttons found become the choice
        // buttons.
        buttons = GetComponentsInChildren<Button>(true);

        leftImage = dialogPanelPack.transform.Find("LeftImage").GetComponent<Image>();
        rightImage = dialogPanelPack.transform.Find("RightImage").GetComponent<Image>();

        leftImage.gameObject.SetActive(false);
        rightImage.gameObject.SetActive(false);
        isHighlightLeftImage = true;

        buttonListener = new Action[3];
        for (int i = 0; i < 3; i++)
        {
            // The loop variable is copied so each listener keeps its own index rather than the
            // final value of i.
            int temp = i;
            buttons[i].onClick.AddListener(() =>
            {
                buttonListener[temp]();
            });
        }
        // The choice panel stays hidden until UpdateChoosePanel shows it.
        ChoosePack.gameObject.SetActive(false);
    }

    private void StartTypingDialog(string s)
    {
        dialogPanelPack.StartTypingDialog(s);
    }
    public void CompleteTypingDialog()
    {
        dialogPanelPack.ShowAllContent();
    }

    public bool isFinishTyping()
    {
        return dialogPanelPack.IsFinishTyping();
    }

    /// <summary>
    /// Hides both figures at once, with no fade, leaving the panel and the side flag as they are.
    /// </summary>
    public void FinishTalking()
    {
        leftImage.gameObject.SetActive(false);
        rightImage.gameObject.SetActive(false);
    }

    /// <summary>
    /// The sprite changes immediately while both colours change over half a second.
    /// </summary>
    private void UpdateImageandName(Sprite s, bool isLeft, string name)
    {
        if (isLeft)
        {
            leftImage.DOColor(Color.white, 0.5f);
            leftImage.sprite = s;
            rightImage.DOColor(halfAlphaColor, 0.5f);
        }
        else
        {
            rightImage.DOColor(Color.white, 0.5f);
            rightImage.sprite = s;
            leftImage.DOColor(halfAlphaColor, 0.5f);
        }
        dialogPanelPack.UpdateCharName(name, isLeft);
    }

    /// <summary>
    /// The callback runs only when the right figure's fade completes, after the flag is reset and
    /// the panel hidden.
    /// </summary>
    public void EndofText(Action action)
    {
        leftImage.DOFade(0, 0.5f).OnComplete(() =>
          {
              leftImage.gameObject.SetActive(false);
          });
        rightImage.DOFade(0, 0.5f).OnComplete(() =>
          {
              rightImage.gameObject.SetActive(false);
              isHighlightLeftImage = true;
              dialogPanelPack.gameObject.SetActive(false);
              action();
          });
    }

    /// <summary>
    /// For example, two options show buttons 0 and 1 with their text and hide button 2; options
    /// past the third are not shown.
    /// </summary>
    public void UpdateChoosePanel(string title,List<string> choseText)
    {
        leftImage.DOColor(halfAlphaColor, 0.5f);
        rightImage.DOColor(halfAlphaColor, 0.5f);
        ChoosePack.gameObject.SetActive(true);
        chooseTitle.text = title;
        for (int i = 0; i < 3; i++)
        {
            if (i < choseText.Count)
            {
                buttons[i].gameObject.SetActive(true);
                buttons[i].GetComponentInChildren<Text>().text = choseText[i];
            }
            else
            {
                buttons[i].gameObject.SetActive(false);
            }
        }
    }
}
