/*
 * Defines the base asset for a story entry, identified by a talk ID and with an empty activation,
 * together with the reward bundle a story can grant. GetReward applies window unlocks, money,
 * items, recipes and an optional black-screen day change to the shared game data, posting events
 * and warning messages along the way.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StoryBase : ScriptableObject
{
    public TalkID talkID;

    /// <summary>
    /// Empty by default; subclasses register their plot actions here.
    /// </summary>
    public virtual void ActivatePlot()
    {
    }

    public virtual TalkID GetTalkID()
    {
        return talkID;
    }
}

[Serializable]
public class PlotReward
{
    public int money;
    public List<ItemIDAndNum> items;
    public List<string> recipes;
    public bool isBlackScreen;

    /// <summary>
    /// 解锁的窗口
    /// </summary>
    public List<WindowType> UnlockWindow = new List<WindowType>();
    /// <summary>
    /// 领取奖励
    /// </summary>
    public void GetReward()
    {
        GameData gd = Singleton<GameManager>.Instance.GameData;
        if (UnlockWindow != null && UnlockWindow.Count > 0)
        {
            foreach (WindowType win in UnlockWindow)
            {
                EventManager.Instance.OnSendEvent(EventCode.UnLockButton, win);
            }
        }

        // Gains and losses both send OnUpdateMoney once ChangeMoney has applied the change.
        if (money != 0)
        {
            int change = money;
            if (change < 0)
            {
                // A loss is capped at the current balance, e.g. money -50 with 30 held becomes
                // -30. The stored field keeps its value for later calls.
                if ((change + gd.Money) < 0) change = -gd.Money;
                WarningMsgManager.Instance.ShowMsg("失去金钱" + change, WarningColor.Gold);

            }
            else
                WarningMsgManager.Instance.ShowMsg("获得金钱" + change, WarningColor.Gold);

            gd.ChangeMoney(change);
            EventManager.Instance.OnSendEvent(EventCode.OnUpdateMoney, null);


        }

        for (int i = 0; i < items.Count; i++)
        {
            ItemIDAndNum item = items[i];
            // Positive counts add the item and show a message with its name, with a separate
            // message for items of type MiJi; counts of zero or less go to RemoveItem with the
            // count as given, and the loss message shows that same value.
            if (item.numbers > 0)
            {
                gd.GetItem(item.id, item.numbers, true);
                ItemBase itemData = Singleton<DataBaseAccess>.Instance.AllItems[item.id];
                if (itemData.type == ItemType.MiJi)
                    WarningMsgManager.Instance.ShowMsg("获得秘籍：《" + itemData.Name + "》", WarningColor.blue);
                else
                    WarningMsgManager.Instance.ShowMsg("获得物品： " + itemData.Name + " X" + item.numbers, WarningColor.white);
            }
            else
            {
                gd.RemoveItem(item.id, item.numbers);
                WarningMsgManager.Instance.ShowMsg("失去物品： " + Singleton<DataBaseAccess>.Instance.AllItems[item.id].Name + " X" + item.numbers, WarningColor.Red);
            }
        }

        for (int i = 0; i < recipes.Count; i++)
        {
            gd.AddRecipe(recipes[i]);
        }

        // After the black screen, the day advances and PlotSystem is asked to try a plot with
        // WindowType.NULL.
        if (isBlackScreen)
        {
            BlackScreenCtrl.Instance.ShowBlackScreen_NoText(true, StaticData.blackScreenNextDayDuration, StaticData.blackScreenFadingTime, () => {
                Singleton<GameManager>.Instance.GameData.NextDay();
                PlotSystem.Instance.TryRunPlot(WindowType.NULL);
            }
            );
        }

    }
}
