/*
 * Base window for explore locations. A click spends one action point, locks the explore and close
 * buttons, and fills the progress bar over 1.5 seconds. When the fill completes, the buttons
 * unlock, the subclass's CalculateRewardStuff rolls and applies the rewards, and its text is
 * shown. The shared reward helpers change money and items through gd and return lines of text.
 * StartBattle lets a subclass turn the click into a fight one second later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ExploreWindow : WindowBase
{

    public Button exploreButton;
    private Text rewardMoneyText;
    private Image progressBarFill;
    private Text progressText;
    private Text actionText;

    public GameObject Itemprefab;
    public override void Init()
    {
        base.Init();
        // exploreButton is an inspector field, so it must be assigned before Init adds the
        // listener.
        exploreButton.onClick.AddListener(OnClickExploreButton);
        progressBarFill = transform.Find("ProgressPack/ProgressFill").GetComponent<Image>();

        progressText = transform.Find("ProgressPack/ProgressDes").GetComponent<Text>();
        rewardMoneyText = transform.Find("RewardPack/RewardMoney").GetComponent<Text>();
        actionText = transform.Find("ActionText/Value").GetComponent<Text>();
    }

    public override void OpenWindow()
    {
        base.OpenWindow();
        rewardMoneyText.text = string.Empty;


        progressBarFill.fillAmount = 0;
        progressText.gameObject.SetActive(false);
        // Shows the action points left when the window opens; the click handler updates the number
        // after each spend.
        actionText.text = gd.CurrentAction.ToString();
        actionText.color = StaticData.defaultFontColor;
    }
    public void OnClickExploreButton()
    {
        // With zero or fewer points, the click only shows a warning and spends nothing.
        if (gd.CurrentAction <= 0)
        {
            WarningMsgManager.Instance.ShowMsg("行动力不足",WarningColor.Red);
            return;
        }
        gd.UseActionPoint();

        actionText.text = gd.CurrentAction.ToString();
        actionText.color = Color.red;
        actionText.DOColor(StaticData.defaultFontColor, 1.0f).SetEase(Ease.InQuint);


        exploreButton.interactable = closeButton.interactable = false;
        progressBarFill.fillAmount = 0;
        progressText.gameObject.SetActive(true);
        progressBarFill.DOFillAmount(1, 1.5f).OnComplete(() =>
        {
            // The buttons are unlocked before CalculateRewardStuff runs, so that a StartBattle
            // call inside it can lock them again for its one-second delay.
            exploreButton.interactable = closeButton.interactable = true;
            progressText.gameObject.SetActive(false);
            rewardMoneyText.text = CalculateRewardStuff();
            SendEvent(EventCode.OnUpdateActionValue,null);
        });

    }
    public virtual string CalculateRewardStuff()
    {
        // The base version returns null; subclasses supply the real rewards and their text.
        return null;
    }
    /// <summary>
    /// 玩家遭遇敌人 会在此打开战斗界面
    /// </summary>
    protected void StartBattle(int enemyId)
    {
        exploreButton.interactable = closeButton.interactable =false;
        StartCoroutine(StartBattleCo(enemyId));

    }

    IEnumerator StartBattleCo(int enemyId)
    {
        // The one-second wait leaves the encounter text on screen before the window hides and the
        // battle event goes out.
        yield return new WaitForSeconds(1);
        exploreButton.interactable = closeButton.interactable = true;
        // OnClickHide also raises OnClickCloseWindow and plays the close sound before StartBattle
        // is sent.
        OnClickHide();
        SendEvent(EventCode.StartBattle,enemyId);
    }
    /// <summary>
    /// 返回奖励的金钱
    /// </summary>
    /// <returns></returns>
    public string RewardMoney()
    {
        string ans = string.Empty;
        int r = Random.Range(1, 101);
        // 45% 4 - 8  30% 9-13 25% 14-18
        if (r<45)
        {
            ans = GetMoney(4, 8);
        }
        else if (r < 75)
        {
            ans = GetMoney(9, 13);

        }
        else
        {
            ans = GetMoney(14, 18);

        }
        SendEvent(EventCode.OnUpdateMoney, null);
        ans += "\n";
        return ans;


    }
    public string RewardMiJi()
    {
        string ans = string.Empty;
        Dictionary<string, int> possibles = new Dictionary<string, int>();
        foreach (KeyValuePair<string, CardInfo> item in Singleton<DataBaseAccess>.Instance.AllMiji)
        {
            // Only manuals that are not owned, not learned and not plot loot are candidates, so
            // every manual granted is a new one.
            if (!gd.OwnedMiji.Contains(item.Key) && !gd.LearnedMiji.Contains(item.Key) && !item.Value.plotLoot)
            {
                possibles.Add(item.Key, StaticData.Weight(item.Value.itemLevel)  );
            }
        }
        string itemId = StaticData.PickItemByWeight(possibles);
        // Null comes back when no candidate is left; then nothing is granted and the returned text
        // is empty.
        if(itemId == null)
        {
            return ans;
        }
         gd.GetItem(itemId, 1);
        CardInfo cardInfo = Singleton<DataBaseAccess>.Instance.AllMiji[itemId];
        ans = "获得秘籍：《"+ cardInfo.Name+"》\n";

        return ans;


    }
    public string GetMoney(int minNum, int maxNum)
    {
        // maxNum+1 makes the upper bound inclusive: GetMoney(4, 8) draws one of 4..8.
        int r = Random.Range(minNum, maxNum+1);
        gd.ChangeMoney(r);
        return "获得金钱： " + r;
    }

}
