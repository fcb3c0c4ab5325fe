/*
 * Training window: each press of the train button spends one action point and some hunger to raise
 * maximum stamina by 1 to 3, then plays a progress bar while the train and close buttons are
 * disabled. The window's own labels update at once, while the HUD is told to refresh only when the
 * bar completes.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class WuGuanWindow : WindowBase
{
    private Image progressBarFill;
    private Text progressText;
    private Text actionText;
    private Text hungerText;
    private Text maxTiliText;
    private Button xiuLianButton;
    public override void Init()
    {
        base.Init();
        progressBarFill = transform.Find("ProgressPack/ProgressFill").GetComponent<Image>();
        progressText = transform.Find("ProgressPack/ProgressDes").GetComponent<Text>();
        xiuLianButton = transform.Find("XiuLianButton").GetComponent<Button>();
        actionText = transform.Find("ActionText/Value").GetComponent<Text>();
        hungerText = transform.Find("HungerText/Value").GetComponent<Text>();
        maxTiliText = transform.Find("TiliText/Value").GetComponent<Text>();
        xiuLianButton.onClick.AddListener(Train);
    }

    public override void OpenWindow()
    {
        base.OpenWindow();
        // Each opening starts with an empty bar, a hidden progress label and default label colors.
        progressBarFill.fillAmount = 0;
        progressText.gameObject.SetActive(false);
        actionText.color = hungerText.color = maxTiliText.color = StaticData.defaultFontColor;
        UpdateValueText();
    }

    private void Train()
    {
        if (gd.CurrentAction <= 0)
        {
            WarningMsgManager.Instance.ShowMsg("行动力不足",WarningColor.Red);
            return;
        }

        // Hunger must stay strictly above the cost; with a cost of 10, hunger 10 is refused and 11
        // leaves 1.
        if (gd.Hunger <= StaticData.TrainHungerCost)
        {
            WarningMsgManager.Instance.ShowMsg("饱腹值太低",WarningColor.Red);
            return;
        }
        gd.UseActionPoint();
        // Random.Range with int bounds excludes the upper one, so the gain is 1, 2 or 3.
        gd.ChangeMaxTili(UnityEngine.Random.Range(1,4));
        gd.ChangeHunger(-StaticData.TrainHungerCost);
        Debug.Log(gd.Tili);
        // Both buttons stay locked until the bar tween completes, so training cannot repeat and
        // the window cannot close mid-animation.
        xiuLianButton.interactable = closeButton.interactable = false;
        progressBarFill.fillAmount = 0;
        progressText.gameObject.SetActive(true);
        UpdateValueText();
        // Spent values flash red and the raised maximum green, then fade back over one second.
        actionText.color =hungerText.color = Color.red;
        maxTiliText.color = Color.green;
        actionText.DOColor(StaticData.defaultFontColor,1).SetEase(Ease.InOutBack);
        hungerText.DOColor(StaticData.defaultFontColor,1).SetEase(Ease.InOutBack);
        maxTiliText.DOColor(StaticData.defaultFontColor,1).SetEase(Ease.InOutBack);
        progressBarFill.DOFillAmount(1, StaticData.TrainDuration).OnComplete(()=>
        {
            xiuLianButton.interactable = closeButton.interactable =  true;
            progressText.gameObject.SetActive(false);
            // The HUD counters change only here, after the bar finishes; its stamina label also
            // shows the new maximum.
            SendEvent(EventCode.OnUpdateTili);
            SendEvent(EventCode.OnUpdateHunger);
            SendEvent(EventCode.OnUpdateActionValue);
        });
    }

    private void UpdateValueText()
    {
        maxTiliText.text =  gd.MaxTili.ToString();
        hungerText.text = gd.Hunger.ToString();
        actionText.text = gd.CurrentAction.ToString();
    }
}
