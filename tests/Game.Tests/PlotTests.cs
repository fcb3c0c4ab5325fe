/*
 * Tests of plot playback through the game's UI: the main line by day and place, series plots
 * across a save and Continue, random plots, the order in which waiting plots play, trigger
 * conditions and the choice panel. Sleep ends the day and confirms the warning panel when it
 * appears. Visit clicks a place button after the OpenAll cheat call. Leave checks that the place's
 * window opened once its plot ended and then closes it. Fight plays cards until the battle ends,
 * and ToChoice clicks until the choice panel shows. The runner `g` is reassigned in the series
 * test, which disposes it and continues from the saved file with a new runner.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The plots and the choice panel through the start, then the rules they rest on.</summary>
public sealed class PlotTests : IDisposable
{
    const string B = "Canvas/BattleScene/";
    const string Choose = "Canvas/PlotTalk/ChoosePanelPack/";
    /// <summary>
    /// Not readonly: the series test replaces it with a new runner to continue from a save.
    /// </summary>
    GameRunner g = new GameRunner();

    public void Dispose() => g.Dispose();

    /// <summary>
    /// The talk box's current text, used to tell which plot is playing by its opening words.
    /// </summary>
    string Line => g.Get<Text>("Canvas/PlotTalk/TalkPanelPack/TalkBox/TalkMask/ContentText").text;

    string Warning => g.Show("Canvas_Overlay/WarningMsg");

    int Count(string id) => g.Data.OwnedItems.GetValueOrDefault(id);

    void Start()
    {
        g.NewGame();
        g.FinishDialogue();
    }

    void Sleep()
    {
        g.Run("click Canvas/BaseScene/SleepButton");
        // The sleep warning only sometimes appears; when it does, it is confirmed so the night
        // goes ahead.
        if (Engine.Lookup("Canvas_Overlay/SleepWarningPanel/Panel").activeInHierarchy)
        {
            g.Run("click Canvas_Overlay/SleepWarningPanel/Panel/ConfirmButton");
        }
        // Three seconds let the night pass before the next step.
        g.Wait(3);
    }

    /// <summary>
    /// The wait is sent as a command, so a plot triggered by the click has started before the
    /// caller reads Line.
    /// </summary>
    void Visit(string button) => g.Run("call NormalCheat.OpenAll", "click Canvas/BaseScene/" + button, "wait 1");

    /// <summary>
    /// Show prints text starting with "nothing" for a path that is not shown.
    /// </summary>
    bool Shown(string path) => !g.Show(path).StartsWith("nothing");

    /// <summary>The place's window, opened when its plot has ended, is closed again.</summary>
    void Leave(string window)
    {
        Assert.True(Shown("Canvas/" + window));
        g.Run($"click Canvas/{window}/Close");
    }

    /// <summary>Plays turns with the first three hand cards until the battle ends.</summary>
    void Fight()
    {
        // Stops after 20 turns at most, or once the card panel is gone or the battle summary
        // shows. A scripted loss shows no summary.
        for (int turn = 0; turn < 20 && Shown(B + "CardChoose") && !Shown(B + "BattleSummary"); turn++)
        {
            // The hand is the active children of the card panel, apart from its start-position
            // marker, of which the first three are played.
            string[] hand = Engine.Lookup(B + "CardChoose").transform.Cast<Transform>()
                .Where(t => t.gameObject.activeSelf && t.name != "CardStartPos").Select(t => t.name).Take(3).ToArray();
            for (int i = 0; i < hand.Length; i++)
            {
                // Drags card i into slot i: press on the card, enter the slot, release, then leave
                // the slot.
                g.Run($"down {B}CardChoose/{hand[i]}", $"enter {B}PlayerCards/Slot{i}", "up", "wait 0.3", $"exit {B}PlayerCards/Slot{i}");
            }
            g.Run($"click {B}PlayerCards/AttackButton", "wait 1", $"click {B}PlayerCards/AttackButton", "wait 6");
        }
    }

    void ToChoice()
    {
        // Clicks through the dialogue until the choice panel shows, up to 20 clicks.
        for (int i = 0; i < 20 && !Shown(Choose); i++)
        {
            g.Run("mouse", "wait 0.6");
        }
    }

    /// <summary>The series as a save resumes it: at the segment, in the started list.</summary>
    void Started(Plot_MultipleSeg plot, int seg)
    {
        // Marks the segment as reached in the data and moves the plot from the available list to
        // the started list, which is the state a loaded save puts it in.
        g.Data.PartFinished_SeriesPlot(plot.Index, seg);
        PlotSystem.Instance.allAvailableSeqStory.Remove(plot);
        PlotSystem.Instance.PriorSeqStory.Add(plot);
    }

    /// <summary>
    /// Searches both lists, since Started moves the plot from one to the other.
    /// </summary>
    Plot_MultipleSeg Thief => PlotSystem.Instance.allAvailableSeqStory.Concat(PlotSystem.Instance.PriorSeqStory).First(p => p.Index == PlotName.孤儿小偷);

    [Fact]
    public void MainLine_ByDayAndPlace_TheFightLostAsScriptedGoesOnToTheRewardAndTheNextDayBlackScreen()
    {
        Start();
        Sleep();
        // The first night plays the main line's dream.
        Assert.StartsWith("梦里尽是漫天暗器", Line);
        g.FinishDialogue();
        // After the dream the market button is on the hub.
        Assert.Contains("MarketButton", g.Show("Canvas/BaseScene"));
        Sleep();
        // The second night plays nothing.
        Assert.False(g.Talking);

        // Health is set to 1 so the market's scripted fight is lost.
        g.Data.Health = 1;
        g.Run("click Canvas/BaseScene/MarketButton", "wait 1");
        Assert.StartsWith("集市人声鼎沸", Line);
        g.FinishDialogue();
        Assert.Contains("唐门追兵", g.Show(B + "EnemyInfo"));
        Fight();
        Assert.StartsWith("凌无厌倒在血泊之中", Line);
        // The lost fight leaves health at 5 and no battle summary; the plot carries on instead.
        Assert.Equal(5, g.Data.Health);
        Assert.False(Shown(B + "BattleSummary"));
        g.FinishDialogue();
        // The plot's reward item S013 is given once, and the bar button is added to the hub.
        Assert.Equal(1, Count("S013"));
        Assert.Contains("BarButton", g.Show("Canvas/BaseScene"));
        Assert.True(Shown("Canvas_Overlay/BlackScreen"));
        g.Wait(3);
        // Once the black screen has passed, the game is on day 4.
        Assert.Equal(4, g.Data.CurrentDay);
        // The market opened when its plot ended, so the night passed outside Normal mode and
        // was not saved.
        Assert.Equal(GameMode.Window, GameManager.Instance.GameMode);
        Leave("MarketWindow");
        Assert.Equal(GameMode.Normal, GameManager.Instance.GameMode);
        Assert.Contains("\"currentDay\": 3", File.ReadAllText(Path.Combine(g.SaveFolder, "SaveData.json")));
    }

    [Fact]
    public void Series_StartedSavedResumedAfterContinue_ChoiceFight_ItemTaken_FinishedAndNotOfferedAgain()
    {
        Start();
        Sleep();
        g.FinishDialogue();
        Visit("MarketButton");
        Assert.StartsWith("集市拥挤", Line);
        g.FinishDialogue();
        Leave("MarketWindow");
        // The money check shows the series' first segment took effect before the night.
        Assert.Equal(45, g.Data.Money);
        // The main segment is moved on before the night is saved, so the saved game carries it.
        g.Data.MainPlotCurrentSeg = 3;
        Sleep();

        string save = File.ReadAllText(Path.Combine(g.SaveFolder, "SaveData.json"));
        // The first runner is disposed and a new one continues from the saved text, so this part
        // runs only on what the save restored.
        g.Dispose();
        g = new GameRunner();
        g.Continue(save);
        Assert.Equal(3, g.Data.CurrentDay);

        Visit("MarketButton");
        ToChoice();
        Assert.Contains("这小贼如何处置？", g.Show(Choose));
        Assert.Contains("放他走，再给几个铜板", g.Show(Choose + "Choice1"));
        // A dialogue started meanwhile waits its turn; the pending choice keeps its consequences.
        g.Run("call NormalCheat.PlotTest");
        // Choice0 leads to the fight with the thief.
        g.Run("click " + Choose + "Choice0", "wait 1");
        Assert.False(Shown(Choose));
        Assert.StartsWith("偷便是偷", Line);
        g.FinishDialogue();
        Assert.Contains("孤儿小偷", g.Show(B + "EnemyInfo"));
        Fight();
        // Opens the reward box and closes the summary, which finishes the segment and sets the
        // series at 2.
        g.Run($"click {B}BattleSummary/RewardPanel/Xiangzi", "wait 2", $"click {B}BattleSummary/CloseButton", "wait 1");
        Assert.Equal(2, g.Data.CurrentSegInSeriesPlot[PlotName.孤儿小偷]);
        Leave("MarketWindow");

        Sleep();
        Visit("MountButton");
        // The series' last segment takes one F001, leaving two.
        Assert.Contains("失去物品: 馒头", Warning);
        Assert.Equal(2, Count("F001"));
        g.FinishDialogue();
        Leave("BackMountWindow");
        Assert.Equal(1, Count("S015"));
        Assert.Contains(PlotName.孤儿小偷, g.Data.FinishedPlot);
        // Once finished, the series is dropped from the segment map and added to the finished
        // plots.
        Assert.Empty(g.Data.CurrentSegInSeriesPlot);
        Sleep();
        Visit("MarketButton");
        Assert.False(g.Talking);
        // A finished series does not play at the market again; the window opens directly.
        Assert.True(Shown("Canvas/MarketWindow"));
    }

    [Fact]
    public void RandomPlot_AtItsPlace_AgainWhileRepeatable_ThenUsedUp()
    {
        Start();
        // Types 4 into the day field and jumps the game there.
        g.Run("type NormalCheat/dayInput 4", "call NormalCheat.JumpDay");
        g.FinishDialogue();
        Plot_Random plot = PlotSystem.Instance.allAvailableRanStory.Single(p => p.Index == PlotName.铁匠试刀);
        // Made repeatable so that the first play leaves it in the pool.
        plot.repeatable = true;
        Visit("BlackSmithButton");
        Assert.StartsWith("铁匠铺里", Line);
        g.FinishDialogue();
        Leave("BlackSmithWindow");
        // No longer repeatable, so the next play is its last.
        plot.repeatable = false;
        Sleep();
        Visit("BlackSmithButton");
        Assert.StartsWith("铁匠铺里", Line);
        g.FinishDialogue();
        Leave("BlackSmithWindow");
        Sleep();
        Visit("BlackSmithButton");
        Assert.False(g.Talking);
        Assert.True(Shown("Canvas/BlackSmithWindow"));
        // The plot ran twice, once per play, giving two S012.
        Assert.Equal(2, Count("S012"));
        Assert.Contains(PlotName.铁匠试刀, g.Data.FinishedPlot);
    }

    [Fact]
    public void LastMainSegmentWinsTheGame_AndANewGameOffersTheFinishedPlotsAgain()
    {
        Start();
        // The series is finished first, so day 8 plays the main line's last segment.
        g.Data.FinishPlot(PlotName.孤儿小偷);
        g.Data.MainPlotCurrentSeg = 5;
        g.Run("type NormalCheat/dayInput 8", "call NormalCheat.JumpDay", "wait 1");
        Assert.StartsWith("中秋月圆", Line);
        g.FinishDialogue();
        // The last segment ends in a black screen showing its closing text, and after 10 s the
        // start menu returns.
        Assert.Contains("未完待续", g.Show("Canvas_Overlay/BlackScreen"));
        g.Wait(10);
        Assert.Contains("StartGame", g.Show("Canvas"));

        g.Run("click Canvas/StartGame");
        g.Wait(5);
        g.FinishDialogue();
        Sleep();
        g.FinishDialogue();
        Visit("MarketButton");
        // In the new game the series finished before plays again at the market.
        Assert.StartsWith("集市拥挤", Line);
    }

    [Fact]
    public void Order_MainThenStartedSeriesThenNewSeriesThenRandom()
    {
        Start();
        g.Data.CurrentDay = 2;
        // The thief series asset is loaded with its Index changed, so it acts as a second series.
        // It is started at segment 0 and plays before the unstarted thief series.
        var copy = Resources.Load<Plot_MultipleSeg>("Plots/Series/Plot_Series_孤儿小偷");
        copy.Index = PlotName.豹子皮;
        Started(copy, 0);
        Plot_Random random = PlotSystem.Instance.allAvailableRanStory.Single(p => p.Index == PlotName.铁匠试刀);
        // The random plot is made eligible at the market from day 2, so it competes in the order.
        random.triggerCondition.minDay = 2;
        random.triggerCondition.locations.Add(WindowType.Market);

        var played = new List<string>();
        for (int i = 0; i < 4; i++)
        {
            // The visited list is cleared each round so the market can play a plot again on the
            // same day.
            GameManager.Instance.tempDataBlock.visitedWindow.Clear();
            Visit("MarketButton");
            string line = Line.Substring(0, 4);
            g.FinishDialogue();
            Leave("MarketWindow");
            // Each entry is the line's first four characters, followed by every series' segment
            // after the play.
            played.Add(line + string.Concat(g.Data.CurrentSegInSeriesPlot.Select(kv => " " + kv.Key + kv.Value)));
        }
        // Expected order: the main line, then the started series (0 → 1), then the new thief
        // series (→ 1), and only then the random plot.
        Assert.Equal(new[] { "梦里尽是 豹子皮0", "集市拥挤 豹子皮1", "集市拥挤 豹子皮1 孤儿小偷1", "铁匠铺里 豹子皮1 孤儿小偷1" }, played);
    }

    [Fact]
    public void VisitedPlace_OpensDirectlyToday_WhereNothingPlayedItStaysOpenToPlots()
    {
        Start();
        Sleep();
        g.FinishDialogue();
        Visit("MarketButton");
        g.FinishDialogue();
        Plot_Random random = PlotSystem.Instance.allAvailableRanStory.Single(p => p.Index == PlotName.铁匠试刀);
        random.triggerCondition.minDay = 2;
        random.triggerCondition.locations = new List<WindowType> { WindowType.Market, WindowType.Crafting };
        // The market has already been visited today, so the eligible random plot does not play
        // there and the window opens directly.
        Visit("MarketButton");
        Assert.False(g.Talking);
        Assert.True(Shown("Canvas/MarketWindow"));
        g.Run("click Canvas/MarketWindow/Close");

        // minDay 3 makes the plot ineligible on day 2, so nothing plays at the crafting place.
        random.triggerCondition.minDay = 3;
        Visit("CraftingButton");
        Assert.False(g.Talking);
        g.Run("click Canvas/CraftSystemWindow/Close");
        random.triggerCondition.minDay = 2;
        // Closing a window where nothing played does not mark the place as visited, so the plot
        // now plays there the same day.
        Visit("CraftingButton");
        Assert.StartsWith("铁匠铺里", Line);
    }

    [Fact]
    public void Conditions_DayAndItem_MainKeepsItsItem_ChoiceMoneyLossCappedAtWhatIsOwned()
    {
        Start();
        g.Data.MainPlotCurrentSeg = 3;
        g.Data.CurrentDay = 4;
        g.Data.GetItem("S013", 1);
        // Day 4 with the item: the bar's main segment does not play, because the day is too early.
        Visit("BarButton");
        Assert.False(g.Talking);
        g.Run("click Canvas/BarWindow/Close");
        g.Data.CurrentDay = 5;
        g.Data.RemoveItem("S013", 1);
        // Day 5 without the item: it still does not play.
        Visit("BarButton");
        Assert.False(g.Talking);
        g.Run("click Canvas/BarWindow/Close");
        g.Data.GetItem("S013", 1);
        Visit("BarButton");
        Assert.StartsWith("酒馆里酒气熏天", Line);
        g.FinishDialogue();
        Leave("BarWindow");
        // The segment plays with both conditions met, and the main line leaves the item in the
        // bag.
        Assert.Equal(1, Count("S013"));

        Started(Thief, 1);
        // The choice costs more than the 4 money owned, so the loss is capped at 4 and money ends
        // at 0.
        g.Data.Money = 4;
        Visit("MarketButton");
        ToChoice();
        g.Run("click " + Choose + "Choice1", "wait 1");
        g.FinishDialogue();
        Assert.Equal(0, g.Data.Money);
        Assert.Contains("失去金钱-4", Warning);
        // Choice1 leads to no battle, and the series still moves on to segment 2.
        Assert.False(Shown(B));
        Assert.Equal(2, g.Data.CurrentSegInSeriesPlot[PlotName.孤儿小偷]);
    }
}
