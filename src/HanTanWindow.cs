/*
 * Runs a training action. Train checks action points and hunger, spends them and raises max neili
 * by a random amount. It then animates a progress bar while the train and close buttons are
 * locked. The stat texts flash red or green and fade back. Once the bar fills, the buttons unlock
 * and update events are sent so other views refresh. Init must run before OpenWindow, which resets
 * the bar.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class HanTanWindow : WindowBase
{
    private Image progressBarFill;
    private Text progressText;

    private Button xiuLianButton;

    private Text actionText;
    private Text hungerText;
    private Text maxNeiliText;

    public override void Init()
    {
        base.Init();
        progressBarFill = transform.Find("ProgressPack/ProgressFill").GetComponent<Image>();
        progressText = transform.Find("ProgressPack/ProgressDes").GetComponent<Text>();
        
        xiuLianButton = transform.Find("XiuLianButton").GetComponent<Button>();
        xiuLianButton.onClick.AddListener(Train);

        actionText = transform.Find("ActionText/Value").GetComponent<Text>();
        hungerText = transform.Find("HungerText/Value").GetComponent<Text>();
        maxNeiliText = transform.Find("NeiliText/Value").GetComponent<Text>();
        
        actionText.color = hungerText.color = maxNeiliText.color = StaticData.defaultFontColor;
        UpdateValueText();
    }

    

    public override void OpenWindow()
    {
        // 打开窗口时关闭进度条
        base.OpenWindow();
        progressBarFill.fillAmount = 0;
        progressText.gameObject.SetActive(false);
        UpdateValueText();
    }

    private void Train()
    {
        // 首先检查行动力和饱食度是否足够
        if (gd.CurrentAction <= 0)
        {
            WarningMsgManager.Instance.ShowMsg("行动力不足", WarningColor.Red);
            return;
        }
        // Hunger must be strictly above the cost, so training is refused when hunger equals the
        // cost, and hunger stays above zero after paying it.
        if (gd.Hunger <= StaticData.TrainHungerCost)
        {
            WarningMsgManager.Instance.ShowMsg("饱腹值太低", WarningColor.Red);
            return;
        }
        
        // 修炼需要消耗行动力和饱食度
        gd.UseActionPoint();
        gd.ChangeMaxNeili(Random.Range(1, 4)); // 随机获得1~3点内力
        gd.ChangeHunger(-StaticData.TrainHungerCost);

        // 关闭交互
        xiuLianButton.interactable = closeButton.interactable = false;
        
        // 播放动画
        progressBarFill.fillAmount = 0;
        progressText.gameObject.SetActive(true);
        // The numbers update at once, before the bar animates, because the stats have already
        // changed above.
        UpdateValueText();
        // 行动点，饱腹值变化
        hungerText.color = actionText.color = Color.red;
        maxNeiliText.color = Color.green;
        
        // Red and green snap back toward the default colour over one second, with most of the
        // change near the end because of the InQuint easing.
        actionText.DOColor(StaticData.defaultFontColor, 1f).SetEase(Ease.InQuint);
        hungerText.DOColor(StaticData.defaultFontColor, 1f).SetEase(Ease.InQuint);
        maxNeiliText.DOColor(StaticData.defaultFontColor, 1f).SetEase(Ease.InQuint);
        
        // The buttons unlock and the events go out only in OnComplete, so other views refresh
        // after the bar has filled over TrainDuration.
        progressBarFill.DOFillAmount(1, StaticData.TrainDuration).OnComplete(() =>
        {
            xiuLianButton.interactable = closeButton.interactable = true;
            progressText.gameObject.SetActive(false);
            SendEvent(EventCode.OnUpdateNeili, null);
            SendEvent(EventCode.OnUpdateActionValue, null);
            SendEvent(EventCode.OnUpdateHunger, null);
        });
    }

    void UpdateValueText()
    {
        maxNeiliText.text = gd.MaxNeili.ToString();
        hungerText.text = gd.Hunger.ToString();
        actionText.text = gd.CurrentAction.ToString();
    }
}
