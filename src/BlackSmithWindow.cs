/*
 * Runs the blacksmith screen, where the player spends one action point and a fixed sum of money to
 * raise one of four base cards by a random amount. Init creates one card view per slot from the
 * card data in gd and wires a click handler to each slot button. A click checks the costs, then
 * charges them and changes the stored card value at once. The card view only catches up when a 1.5
 * second progress-bar tween finishes. While that tween runs, the close button and all card buttons
 * are locked.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class BlackSmithWindow : WindowBase
{
    /// <summary>
    /// Static hook that plays the crafting effect on a slot. It is invoked without a null check, so
    /// some other object must subscribe before any card is clicked.
    /// </summary>
    public static Action<Transform, VFXName> ShowBlackSmitchVFX;

    public SingleBaseCard AttackCard;
    public SingleBaseCard DefenseCard;

    public Button[] cardButtons;

    /// <summary>
    /// Fixed slot count. gd.BaseCards and cardButtons both need at least this many entries, or
    /// InitCards and ShowCards index past their ends.
    /// </summary>
    private int slotNumbers = 4;
    private SingleBaseCard[] singleBaseCards;
    private Text actionText;
    private Text moneyText;
    private Image progressBarFill;
    private Text progressText;

    public override void Init()
    {
        base.Init();
        progressBarFill = transform.Find("ProgressPack/ProgressFill").GetComponent<Image>();
        progressText = transform.Find("ProgressPack/ProgressDes").GetComponent<Text>();
        for (int i = 0; i < cardButtons.Length; i++)
        {
            // Copies the loop variable so each listener keeps its own slot index rather than the
            // loop's final value.
            int tmpIndex = i;
            cardButtons[i].onClick.AddListener(() => { OnClickCardButton(tmpIndex); });
        }
        InitCards();
        actionText = transform.Find("ActionText/Value").GetComponent<Text>();
        moneyText = transform.Find("MoneyText/Value").GetComponent<Text>();
    }

    //产生 slotNumbers 的数量的 SingleCard
    private void InitCards()
    {
        singleBaseCards = new SingleBaseCard[slotNumbers];
        for (int i = 0; i < slotNumbers; i++)
        {
            SingleBaseCard newCard = null;
            // The view prefab is chosen by the stored card type. The stored value is then drawn on
            // it at 0.72 scale inside the matching button.
            if (gd.BaseCards[i].cardType == CardType.Attack)
            {
                newCard = Instantiate(AttackCard);
            }
            else if (gd.BaseCards[i].cardType == CardType.Defense)
            {
                newCard = Instantiate(DefenseCard);
            }
            singleBaseCards[i] = newCard;
            newCard.transform.SetParent(cardButtons[i].transform);
            newCard.transform.localPosition = Vector2.zero;
            newCard.transform.localScale = Vector2.one * 0.72f;
            newCard.ShowValue(gd.BaseCards[i].value);
        }
    }

    public override void OpenWindow()
    {
        base.OpenWindow();
        // Redraws every card from gd.BaseCards, so the views match the data after any changes made
        // while the window was closed.
        ShowCards();
        this.progressBarFill.fillAmount = 0;
        progressText.gameObject.SetActive(false);
        UpdateValueText();
    }

    private void ShowCards()
    {
        for (int i = 0; i < slotNumbers; i++)
        {
            singleBaseCards[i].ShowValue(gd.BaseCards[i].value);
        }
    }

    /// <summary>
    /// 卡片被选中
    /// </summary>
    /// <param name="index">卡片的index</param>
    public void OnClickCardButton(int index)
    {
        // Both checks run before anything is charged, so a failed click costs nothing.
        if (gd.CurrentAction <= 0)
        {
            //弹出行动力不足的提示
            WarningMsgManager.Instance.ShowMsg("行动力不足", WarningColor.Red);
            return;
        }
        if (gd.Money < StaticData.blackSmithCostMoney)
        {
            //弹出金钱不足的提示
            WarningMsgManager.Instance.ShowMsg("金钱不足", WarningColor.Red);
            return;
        }
        //减少行动力，减少金钱
        gd.UseActionPoint();
        gd.ChangeMoney(-StaticData.blackSmithCostMoney);
        // Locking the buttons until the tween's OnComplete stops a second craft or a close from
        // starting during the animation.
        closeButton.interactable = false;
        SetCardButton(false);
        //随机生成本次随机数
        int randomNum = UnityEngine.Random.Range(1, 3);
        //修改gameData
        gd.BaseCards[index].value += randomNum;
        //展示特效
        ShowBlackSmitchVFX(this.cardButtons[index].transform, VFXName.CraftingFlare);
        this.progressBarFill.fillAmount = 0;
        this.progressText.gameObject.SetActive(true);
        // Money and action labels show the new totals immediately. The card's own number waits for
        // the tween.
        UpdateValueText();
        //两个text闪烁红色
        this.actionText.color = this.moneyText.color = Color.red;
        actionText.DOColor(StaticData.defaultFontColor, 1).SetEase(Ease.Linear);
        moneyText.DOColor(StaticData.defaultFontColor, 1).SetEase(Ease.Linear);
        //进度条读条特效
        this.progressBarFill.DOFillAmount(1, 1.5f).OnComplete(() =>
        {
            closeButton.interactable = true;
            progressText.gameObject.SetActive(false);
            SetCardButton(true);
            //刷新数值
            singleBaseCards[index].ChangeValue(randomNum);
            SendEvent(EventCode.OnUpdateActionValue);
            SendEvent(EventCode.OnUpdateMoney);
        });
        Sound.Instance.PlayEffect("铁匠铺锻造");
    }

    private void SetCardButton(bool interactable)
    {
        foreach(Button button in cardButtons)
            button.interactable = interactable;
    }
    private void UpdateValueText()
    {
        moneyText.text = gd.Money.ToString();
        actionText.text = gd.CurrentAction.ToString();
    }
}
