/*
 * Handles the end of a day: Sleep asks for confirmation while action points remain and otherwise
 * advances at once, and NextDay runs the daily upkeep behind a black-screen transition. The upkeep
 * adjusts stamina, inner energy, health and hunger in GameData, raises events so the top panel
 * refreshes, runs any pending plot, unlocks windows by day count and picks the background music.
 */
using UnityEngine;
using UnityEngine.UI;

public class SleepWarningPanel :MonoBehaviour
{
    private Transform panel;
    public  static  SleepWarningPanel Instance;
    private GameData gameData;
    protected void Awake()
    {
        Instance = this;
        panel = transform.Find("Panel");
        panel.gameObject.SetActive(false);
        panel.transform.Find("ConfirmButton").GetComponent<Button>().onClick.AddListener(OnClickConfirm);
        panel.transform.Find("CancelButton").GetComponent<Button>().onClick.AddListener(HideSelf); 
    }

    public void Sleep()
    {
        // GameData is fetched lazily here; the NextDay callback reads this field, so Sleep must
        // have run before it.
        if (gameData == null)
        {
            gameData = GameManager.Instance.GameData;
        }
        if (gameData.CurrentAction > 0)
        {
            ShowPanel();
            return;
        }
        NextDay();
    }
    private void ShowPanel()
    {
        Sound.Instance.PlayEffect("点击物品");
        panel.gameObject.SetActive(true);
    }

    private void OnClickConfirm()
    {
        Sound.Instance.PlayEffect("点击物品");
        NextDay();
        HideSelf();
    }

    private void HideSelf()
    {
        Sound.Instance.PlayEffect("点击物品");
        panel.gameObject.SetActive(false);
    }

    private void NextDay()
    {
        BlackScreenCtrl.Instance.ShowBlackScreen_NoText(true,StaticData.blackScreenNextDayDuration,StaticData.blackScreenFadingTime, () =>
        {
            GameData gd = GameManager.Instance.GameData;
            // Each Filled stack lowers the day's hunger loss by one; e.g. a cost of 10 with 3
            // Filled stacks loses 7, and more stacks than the cost make the loss negative, which
            // raises hunger.
            int lossRate = StaticData.hungerCostPerDay;
            if (gd.Stats.stats.ContainsKey(StatType.Filled))
            {
                lossRate -= gd.Stats.stats[StatType.Filled]; //饱腹状态减少饥饿值
            }
            gd.ChangeTili(StaticData.tiliNeiliRecoverPerDay);
            gd.ChangeNeili(StaticData.tiliNeiliRecoverPerDay);
            // Health is judged on hunger before today's loss, which is applied after this check.
            if (gd.Hunger <= 0)
            {
                gd.ChangeHealth(-15);
            }
            else
            {
                gd.ChangeHealth(StaticData.healthRecoverPerDay);
            }
            gd.ChangeHunger(-lossRate);
            // The day counter advances only while health is still above zero.
            if (gd.Health > 0)
            {
                GameManager.Instance.GameData.NextDay();
            }

            EventManager.Instance.OnSendEvent(EventCode.OnUpdateHunger);
            EventManager.Instance.OnSendEvent(EventCode.OnUpdateNeili);
            EventManager.Instance.OnSendEvent(EventCode.OnUpdateTili);
            EventManager.Instance.OnSendEvent(EventCode.OnUpdateHealth);

            PlotSystem.Instance.TryRunPlot(WindowType.NULL, null);
            //解锁窗口
            if (gameData.CurrentDay >= 3)
            {
                // These unlock events are sent again on every later day once a threshold is met,
                // not only on the day it is reached.
                EventManager.Instance.OnSendEvent(EventCode.UnLockButton,WindowType.BlackSmith);
            }
            if (gameData.CurrentDay>=7)
            {
                EventManager.Instance.OnSendEvent(EventCode.UnLockButton,WindowType.HanTan);
            }
            if (gameData.CurrentDay>=5)
            {
                EventManager.Instance.OnSendEvent(EventCode.UnLockButton,WindowType.BackTrail);
            }

            // Days divisible by 5 or 6, such as 5, 6, 10 or 12, play the opening track instead.
            if (gameData.CurrentDay%5==0 || gameData.CurrentDay%6==0)
            {
                Sound.Instance.PlayBgMusic("开场");
            }
            else
            {
                Sound.Instance.PlayBgMusic("Eastern");
            }
        });
    }

}
