/*
 * Plays plot dialogues one line at a time in a dialogue panel, driven by left mouse clicks, and
 * runs a finishing action when the last queued dialogue closes. Dialogues arrive through the
 * StartPlotTalk event or StartDialog, wait in a queue while another one is playing, and are
 * started by NextParagraph. Each click first completes the typing of the current line, and only a
 * later click moves on. When the lines run out, a choice panel may open; the picked button swaps
 * in that branch's lines and selects the matching consequence action. The fields isTalking,
 * isChosen, speechIndex, currentDialogs, endText and finishAction hold the state these steps
 * share.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using DG.Tweening;
using System;

public class PlotTalk : MonoBase
{

    public DialogView dialogView;

    private List<DialogueText> currentDialogs;
    private Queue<Dialogue> dialogQueue;
    protected CanvasGroup canvasGroup;

    private EndText endText;
    List<Action> consequencesAct = new List<Action>();
    Action finishAction;

    /// <summary>
    /// Set once a branch has been picked, so reaching the end of that branch's lines closes the
    /// dialogue instead of reopening the choice panel.
    /// </summary>
    private bool isChosen;
    private bool isTalking;
    private int speechIndex;

    /// <summary>
    /// Clicks are ignored while no dialogue is playing, including during the view's closing
    /// animation after EndofText clears isTalking.
    /// </summary>
    private void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if (isTalking)
                NextTalk();
     
        }
    }

    /// <summary>
    /// Must run before StartDialog, since it creates the queue and caches the canvas group and
    /// view; the panel stays hidden until the first dialogue.
    /// </summary>
    public override void Init()
    {
        base.Init();
        canvasGroup = GetComponent<CanvasGroup>();
        speechIndex = 0;
        isTalking = false;
        dialogQueue = new Queue<Dialogue>();
        dialogView = GetComponent<DialogView>();
        dialogView.InitComponent();

        RegisterEvent(EventCode.StartPlotTalk);
        Hide();
    }
    public void StartDialog(Dialogue dialog)
    {

        dialogQueue.Enqueue(dialog);
        // Without choices, finishing simply advances the plot. This also drops any consequences
        // left from an earlier call, but not those of a dialogue still playing, whose choice may
        // be pending; the caller's list itself is left as it is.
        if (!isTalking)
        {
            finishAction = PlotSystem.Instance.NextAction;
            consequencesAct = new List<Action>();
        }
        // Starts at once only when nothing else is playing; otherwise EndofText dequeues it later.
        if (dialogQueue.Count == 1 && !isTalking)
        {
            NextParagraph(dialogQueue.Dequeue());
        }
    }

    /// <summary>
    /// Unlike the other overload, this replaces finishAction and the consequence list even while a
    /// dialogue is playing; finishAction stays null until a choice assigns one, so closing without
    /// a choice only hides the panel.
    /// </summary>
    public void StartDialog(Dialogue dialog, List<Action> actions)
    {

        dialogQueue.Enqueue(dialog);
        finishAction = null;
        consequencesAct = actions;
        if (dialogQueue.Count == 1 && !isTalking)
        {
            NextParagraph(dialogQueue.Dequeue());
        }
    }

    /// <summary>
    /// Resets the line index and the choice flag, loads the dialogue's lines and end text, then
    /// shows the first line; the dialogue is expected to hold at least one line.
    /// </summary>
    void NextParagraph(Dialogue dialog)
    {
        Show();
        isTalking = true;
        isChosen = false;
        speechIndex = 0;
        currentDialogs = dialog.dialogueText;
        endText = dialog.endText;

        ProceedDialogText();
    }

    void ProceedDialogText()
    {
        dialogView.ShowDialog(currentDialogs[speechIndex].HeroID, currentDialogs[speechIndex].TalkText);
    }
    void NextTalk()
    {
        // A click during typing only completes the line; a click after typing has finished
        // advances, so a line takes one click if its typing is done and two otherwise.
        if (dialogView.isFinishTyping())
        {
            speechIndex++;
            if (speechIndex < currentDialogs.Count)
            {
                ProceedDialogText();
            }
            else
            {
                // The choice panel opens only when the end text has choice text and no branch has
                // been picked yet; once a branch's lines run out, the dialogue ends.
                if (!isChosen && !string.IsNullOrEmpty(endText.ChooseText))
                {
                    StartChoose();
                }
                else
                    EndofText();
            }
        }
        else
        {
            dialogView.CompleteTypingDialog();
        }
    }

    void StartChoose()
    {
        dialogView.UpdateChoosePanel(endText.ChooseText, endText.Choose);

        LoadChooseConsequence();
    }
    
    void LoadChooseConsequence()
    {

        for (int i = 0; i < endText.Choose.Count; i++)
        {
            // Copies the loop index so each button's closure keeps its own value; capturing i
            // directly would give every button the final loop count.
            int temp = i;

            // Button i is bound to choice i, so the view needs at least as many button listeners
            // as endText.Choose has entries.
            dialogView.buttonListener[i] += () => LoadButtonAction(temp);
        }
    }

    void LoadButtonAction(int index)
    {
        isChosen = true;
        bool isUsingAction = false;
        // Consequences are used whenever any were supplied; the list is indexed by the choice, so
        // it needs an entry for each button that can be pressed.
        if (consequencesAct.Count > 0)
        {
            isUsingAction = true;
        }
        // Choices 0, 1 and 2 map to branches A, B and C. For example, pressing the second button
        // with three consequences loads dialogueTextB and sets finishAction to consequencesAct[1]
        // followed by PlotSystem.NextAction.
        switch (index)
        {
            case 0:
                currentDialogs = endText.dialogueTextA;
                if (isUsingAction)
                {
                    finishAction = consequencesAct[0];
                }
                break;
            case 1:
                currentDialogs = endText.dialogueTextB;
                if (isUsingAction)
                {
                    finishAction = consequencesAct[1];
                }
                break;
            case 2:
                currentDialogs = endText.dialogueTextC;
                if (isUsingAction)
                {
                    finishAction = consequencesAct[2];
                }
                break;
        }
        speechIndex = 0;
        // Appended so that the plot advances after the chosen consequence has run; without
        // consequences finishAction already advances it.
        if (isUsingAction)
        {
            finishAction += PlotSystem.Instance.NextAction;
        }
        // Shows the branch's first line before hiding the choice panel; the branch must hold at
        // least one line.
        ProceedDialogText();
        dialogView.ChoosePack.gameObject.SetActive(false);
    }

    void EndofText()
    {
        // Cleared before the view's closing animation so clicks during it do nothing; the callback
        // then plays the next queued dialogue, or hides the panel and runs finishAction.
        isTalking = false;
        dialogView.EndofText(
            ()=> {
                if (dialogQueue.Count > 0)
                {
                    NextParagraph(dialogQueue.Dequeue());
                }
                else
                {
                    // Hidden before finishAction runs, so an action that starts another dialogue
                    // shows the panel again through NextParagraph.
                    Hide();
                    finishAction?.Invoke();

                }
            });
    }

    /// <summary>
    /// Alpha, interactable and blocksRaycasts are set together with the active state, so a hidden
    /// panel neither draws nor catches clicks.
    /// </summary>
    public void Show()
    {
        canvasGroup.alpha = 1;
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
        this.gameObject.SetActive(true);
    }
    public void Hide()
    {
        canvasGroup.alpha = 0;
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
        this.gameObject.SetActive(false);
    }

    public override void Execute(string eventcode, object args)
    {
        switch (eventcode)
        {
            case EventCode.StartPlotTalk:
                StartTalkArgs startTalkArgs = (StartTalkArgs)args;
                Dialogue dialogue = Singleton<DataBaseAccess>.Instance.GetPlotTalk(startTalkArgs.talkID.ToString());
                // Uses the consequence overload only when the event carries a non-empty action
                // list; with a null or empty list, the plot advances when the dialogue finishes.
                if (startTalkArgs.ChosableFinishAction == null || startTalkArgs.ChosableFinishAction.Count == 0)
                    StartDialog(dialogue);
                else
                    StartDialog(dialogue, startTalkArgs.ChosableFinishAction);
                break;
        }
    }
}
