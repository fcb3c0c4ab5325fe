/*
 * Shows the end-of-battle panel and decides what closing it does. Init stores the win callback and
 * wires the close button. Show must run before Close, because Show sets CloseAct. On a win, Show
 * credits the money at once, hides the amount and icon, and locks the close button until the
 * xiangzi button is clicked; that click swaps its sprite, fills the detail image and fades the
 * amount in. On a loss, Show displays the lost panel, and closing calls the game-lose routine.
 * Close hides the panel, runs CloseAct and then advances the plot.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class BattleSummary : MonoBase
{
    [SerializeField] Button closeButton;
    [SerializeField] GameObject lostPanel;
    [SerializeField] GameObject rewardPanel;
    [SerializeField] Button xiangzi;
    [SerializeField] Text rewardMoneyNum;

    [SerializeField] Image moneyImage;
    [SerializeField] Image rewardDetailImage;

    [SerializeField] Sprite[] BoxStat;

    Action CloseAct_Win;
    Action CloseAct;
    Tween BoxTween;

    public void Init(Action close)
    {
        CloseAct_Win = close;
        closeButton.onClick.AddListener(Close);
    }

    public void Close()
    {
        gameObject.SetActive(false);
        CloseAct();
        PlotSystem.Instance.NextAction();//突兀
    }

    public void Show(bool isWining, int rewardedMoney)
    {
        gameObject.SetActive(true);
        if (isWining == true)
        {
            closeButton.interactable = false;
            CloseAct = CloseAct_Win;
            rewardPanel.gameObject.SetActive(true);
            lostPanel.gameObject.SetActive(false);
            rewardDetailImage.fillAmount = 0;
            Singleton<GameManager>.Instance.GameData.ChangeMoney(rewardedMoney);
            rewardMoneyNum.color = new Color(1, 1, 1, 0);
            moneyImage.color = new Color(1, 1, 1, 0);
            var boxTrigger = xiangzi.GetComponent<EventTriggerScriptable>();
            xiangzi.GetComponent<Image>().sprite = BoxStat[0];
            boxTrigger.SetEnterAction(() => 
            {
                // Hover is ignored while an earlier punch tween is still running, so repeated
                // pointer enters don't stack scale punches.
                if (BoxTween != null && BoxTween.IsActive())
                {
                    return;
                }
                BoxTween = xiangzi.transform.DOPunchScale(new Vector3(0.05f, 0.05f, 0.05f), 0.5f, 10, 1);
            });
            boxTrigger.SetClickAction(() => 
            {
                xiangzi.GetComponent<Image>().sprite = BoxStat[1];
                // Clearing the enter action stops the hover punch once the box has been opened,
                // and the close button unlocks in the same click.
                boxTrigger.SetEnterAction(null);
                rewardDetailImage.DOFillAmount(1f, 0.5f).OnComplete(() =>
                {
                    moneyImage.DOFade(1f, 0.5f);
                    rewardMoneyNum.text = rewardedMoney.ToString();
                    rewardMoneyNum.DOFade(1f, 0.5f);
                });
                closeButton.interactable = true;
            });
        }
        else
        {
            rewardPanel.gameObject.SetActive(false);
            lostPanel.gameObject.SetActive(true);
            CloseAct = () =>
            {
                Singleton<GameManager>.Instance.GameLose();//突兀
            };
        }
    }
}
