/*
 * Plays the day loop through the game runner: the opening plot of a new game, the hub buttons and
 * unlocks, sleeping and its night rules, saving and Continue, warning messages and both end
 * screens. Results are read from the player's data and from Show, which renders a UI subtree as
 * text. The player begins on day 1 with 50 of 100 health.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>A new game, the hub, the day, saving and the end screens.</summary>
public class DayTests
{
    const string Content = "Canvas/PlotTalk/TalkPanelPack/TalkBox/TalkMask/ContentText";
    const string Messages = "Canvas_Overlay/WarningMsg/ShowBox";

    /// <summary>
    /// Presses sleep and confirms only when the warning panel appears, which happens while actions
    /// remain. The two seconds let the night run.
    /// </summary>
    static void Sleep(GameRunner game)
    {
        game.Run("click Canvas/BaseScene/SleepButton");
        if (Engine.Lookup("Canvas_Overlay/SleepWarningPanel/Panel").activeInHierarchy)
        {
            game.Run("click Canvas_Overlay/SleepWarningPanel/Panel/ConfirmButton");
        }
        game.Wait(2);
    }

    [Fact]
    public void NewGame_FirstPlotTypesLineByLineAndItsRewardUnlocksTheHub()
    {
        using var game = new GameRunner();
        game.NewGame();
        Assert.True(game.Talking);
        Assert.Equal(GameMode.Plot, GameManager.Instance.GameMode);
        string firstLine = game.Get<Text>(Content).text;

        // The first click moves on to the next line and starts typing it, so after 0.1 s only part
        // of that line shows.
        game.Run("mouse");
        game.Run("wait 0.1");
        string typing = game.Get<Text>(Content).text;
        Assert.NotEqual(firstLine, typing);
        // The second click completes the line at once. It still begins with the typed part, and a
        // later read shows the same text.
        game.Run("mouse");
        game.Run("wait 0.1");
        string completed = game.Get<Text>(Content).text;
        Assert.StartsWith(typing, completed);
        Assert.True(completed.Length > typing.Length);
        Assert.Equal(completed, game.Get<Text>(Content).text);

        game.FinishDialogue();
        // After the opening plot only sleep and inventory are on the hub, the market is not, and a
        // warning reports the unlock.
        string hub = game.Show("Canvas/BaseScene");
        Assert.Contains("SleepButton", hub);
        Assert.Contains("InventoryButton", hub);
        Assert.DoesNotContain("MarketButton", hub);
        Assert.Contains("解锁了新功能：睡觉", game.Show(Messages));
        Assert.Contains("Value \"1\"", game.Show("Canvas/TopMostProperties/Time"));
        Assert.Contains("\"50/100\"", game.Show("Canvas/TopMostProperties/Health"));
        Assert.Equal(GameMode.Normal, GameManager.Instance.GameMode);
    }

    [Fact]
    public void Sleep_AsksWhileActionsRemain_RunsTheNight_SavesAndContinueRestoresIt()
    {
        string save;
        using (var game = new GameRunner())
        {
            game.NewGame();
            game.FinishDialogue();
            // The first night takes the day from 1 to 2, hunger to 20 and health from 50 to 65.
            Sleep(game);
            game.FinishDialogue();
            Assert.Equal(2, game.Data.CurrentDay);
            Assert.Equal(20, game.Data.Hunger);
            Assert.Equal(65, game.Data.Health);
            Assert.Contains("Value \"2\"", game.Show("Canvas/TopMostProperties/Time"));

            // On day 2 actions remain, so sleeping asks first. Cancelling closes the panel and
            // leaves the day at 2.
            game.Run("click Canvas/BaseScene/SleepButton");
            Assert.Contains("ConfirmButton", game.Show("Canvas_Overlay/SleepWarningPanel"));
            game.Run("click Canvas_Overlay/SleepWarningPanel/Panel/CancelButton");
            Assert.DoesNotContain("ConfirmButton", game.Show("Canvas_Overlay/SleepWarningPanel"));
            Assert.Equal(2, game.Data.CurrentDay);

            // With Filled 10 and a miji item added, this night takes hunger from 20 to 0 and
            // health from 65 to 80. The Filled stack shows on the stat bar, and the night writes
            // SaveData.json into the save folder.
            game.Data.GetStat(StatType.Filled, 10);
            game.Data.GetItem("K001", 1);
            Sleep(game);
            Assert.Equal(3, game.Data.CurrentDay);
            Assert.Equal(0, game.Data.Hunger);
            Assert.Equal(80, game.Data.Health);
            Assert.Contains("Stack \"10\"", game.Show("Canvas/TopMostProperties/CharacterStatUI"));
            save = File.ReadAllText(Path.Combine(game.SaveFolder, "SaveData.json"));
        }

        using var again = new GameRunner();
        // Continue restores the day, health and Filled from the saved text, along with three F001
        // and the K001 from GetItem, which is kept as an owned miji.
        again.Continue(save);
        Assert.Equal(3, again.Data.CurrentDay);
        Assert.Equal(80, again.Data.Health);
        Assert.Equal(10, again.Data.Stats.stats[StatType.Filled]);
        Assert.Equal(3, again.Data.OwnedItems["F001"]);
        Assert.Contains("K001", again.Data.OwnedMiji);
        Assert.Contains("SleepButton", again.Show("Canvas/BaseScene"));
    }

    [Fact]
    public void NightRules_HealthByHunger_FilledLowersTheLoss_UnlocksByDay()
    {
        using var game = new GameRunner();
        game.NewGame();
        game.FinishDialogue();
        // A night on 0 hunger costs 15 health, taking it from 50 to 35, and hunger stays at 0.
        game.Data.Hunger = 0;
        Sleep(game);
        Assert.Equal(35, game.Data.Health);
        Assert.Equal(0, game.Data.Hunger);
        game.FinishDialogue();

        // Filled 10 with hunger 50 leaves hunger at 30. Sleeping from day 4 unlocks the blacksmith
        // and the back trail but not HanTan.
        game.Data.Hunger = 50;
        game.Data.GetStat(StatType.Filled, 10);
        game.Data.CurrentDay = 4;
        Sleep(game);
        Assert.Equal(30, game.Data.Hunger);
        Assert.Contains(WindowType.BlackSmith, game.Data.UnlockedButtons);
        Assert.Contains(WindowType.BackTrail, game.Data.UnlockedButtons);
        Assert.DoesNotContain(WindowType.HanTan, game.Data.UnlockedButtons);
    }

    [Fact]
    public void UnlockingTheMarketHidesTheElderAndDropsItFromTheSave()
    {
        using var game = new GameRunner();
        game.NewGame();
        game.FinishDialogue();
        Assert.Contains("OlderButton", game.Show("Canvas/BaseScene"));
        // One that never listened for the unlock leaves the hub's listening as it is.
        EventManager.Instance.RemoveEvent(EventCode.UnLockButton, game.Get<PlotTalk>("Canvas/PlotTalk"));
        // Unlocking the market hides the elder button and removes Elder from the unlocked list.
        EventManager.Instance.OnSendEvent(EventCode.UnLockButton, WindowType.Market);
        Assert.DoesNotContain("OlderButton", game.Show("Canvas/BaseScene"));
        Assert.DoesNotContain(WindowType.Elder, game.Data.UnlockedButtons);

        // Unlocked again after the market, the elder is saved after it and shown on Continue.
        EventManager.Instance.OnSendEvent(EventCode.UnLockButton, WindowType.Elder);
        // The night saves; a new runner continues from that file with no exception and shows both
        // buttons.
        Sleep(game);
        using var again = new GameRunner();
        again.Continue(File.ReadAllText(Path.Combine(game.SaveFolder, "SaveData.json")));
        Assert.False(again.LogHas("Exception"));
        Assert.Contains("OlderButton", again.Show("Canvas/BaseScene"));
        Assert.Contains("MarketButton", again.Show("Canvas/BaseScene"));
    }

    [Fact]
    public void HubClick_OpensTheWindowInNormalModeAndClosingReturnsToNormal()
    {
        using var game = new GameRunner();
        game.NewGame();
        // During the opening plot a hub click opens nothing.
        game.Run("click Canvas/BaseScene/WuGuanButton");
        Assert.DoesNotContain("WuGuanWindow", game.Show("Canvas"));
        game.FinishDialogue();
        game.Run("click Canvas/BaseScene/WuGuanButton");
        // After the plot the same click opens the window and puts the game in window mode.
        Assert.Contains("WuGuanWindow", game.Show("Canvas"));
        Assert.Equal(GameMode.Window, GameManager.Instance.GameMode);
        game.Run("click Canvas/WuGuanWindow/Close");
        Assert.Equal(GameMode.Normal, GameManager.Instance.GameMode);
    }

    [Fact]
    public void PlaceReopenedAfterItsPlot_IsInWindowMode_AndOtherPlacesWait()
    {
        using var game = new GameRunner();
        game.NewGame();
        game.FinishDialogue();
        Sleep(game);
        game.FinishDialogue();
        // The market's first visit plays its plot after a second, before the window opens. A
        // second click opens the window directly.
        game.Run("click Canvas/BaseScene/MarketButton");
        game.Wait(1);
        Assert.True(game.Talking);
        game.FinishDialogue();
        Assert.Contains("MarketWindow", game.Show("Canvas"));
        game.Run("click Canvas/MarketWindow/Close");
        Assert.DoesNotContain("MarketWindow", game.Show("Canvas"));
        game.Run("click Canvas/BaseScene/MarketButton");
        Assert.Contains("MarketWindow", game.Show("Canvas"));
        Assert.Equal(GameMode.Window, GameManager.Instance.GameMode);
        // While a window is open, other hub buttons open nothing.
        game.Run("click Canvas/BaseScene/WuGuanButton");
        Assert.DoesNotContain("WuGuanWindow", game.Show("Canvas"));
    }

    [Fact]
    public void StatIconTooltip_ShowsOnClick_AndGoesWhenThePointerLeavesIt()
    {
        using var game = new GameRunner();
        game.NewGame();
        game.FinishDialogue();
        game.Data.GetStat(StatType.Filled, 10);
        // Clicking a stat icon opens its tooltip, which has no confirm button. When the pointer
        // leaves the panel, the tooltip is hidden again.
        game.Run("click Canvas/TopMostProperties/CharacterStatUI/Stat0");
        Assert.Contains("饱腹", game.Show("Canvas_Overlay/ToolTipModule/Panel"));
        Assert.DoesNotContain("ConfirmButton", game.Show("Canvas_Overlay/ToolTipModule/Panel"));
        game.Run("exit Canvas_Overlay/ToolTipModule/Panel");
        Assert.StartsWith("nothing", game.Show("Canvas_Overlay/ToolTipModule/Panel"));
    }

    [Fact]
    public void BattleScreenCoversTheHub_SleepIsRefusedAndTheDayStays()
    {
        using var game = new GameRunner();
        game.NewGame();
        game.FinishDialogue();
        game.Run("call BattleSceneUI.StartBattle 11", "wait 2");
        // Run returns the reason a click failed. The battle screen lies over the sleep button, so
        // after ten seconds no night has passed and the game is still in battle mode.
        Assert.Equal("Canvas/BaseScene/SleepButton is covered by Canvas/BattleScene", game.Run("click Canvas/BaseScene/SleepButton"));
        game.Wait(10);
        Assert.Equal(1, game.Data.CurrentDay);
        Assert.Equal(GameMode.Battle, GameManager.Instance.GameMode);
    }

    [Fact]
    public void WarningMessagesStackAndEachLeavesAfterThreeSeconds()
    {
        using var game = new GameRunner();
        game.NewGame();
        game.FinishDialogue();
        // Four seconds let the unlock message from the opening plot leave first.
        game.Wait(4);
        WarningMsgManager.Instance.ShowMsg("甲");
        game.Wait(1);
        WarningMsgManager.Instance.ShowMsg("乙");
        // Messages stack in order, one per line.
        Assert.Contains("甲\\n乙", game.Show(Messages));
        // At 3.1 s the first message has left while the second, shown a second later, remains. At
        // 4.1 s nothing is shown.
        game.Wait(2.1f);
        Assert.DoesNotContain("甲", game.Show(Messages));
        Assert.Contains("乙", game.Show(Messages));
        game.Wait(1);
        Assert.Equal("nothing shown at " + Messages, game.Show(Messages));
    }

    [Fact]
    public void HealthToZeroOutsideBattle_ShowsTheEndScreenThenTheStartMenu()
    {
        using var game = new GameRunner();
        game.NewGame();
        game.FinishDialogue();
        // The night costs 15 health on 0 hunger, more than the 10 left, so it ends the game. The
        // end text shows, and five seconds later the start menu is loaded.
        game.Data.Hunger = 0;
        game.Data.Health = 10;
        Sleep(game);
        Assert.Equal(GameMode.Over, GameManager.Instance.GameMode);
        Assert.Contains("壮志未酬身先死", game.Show("Canvas_Overlay/BlackScreen"));
        game.Wait(5);
        Assert.Contains("StartGame", game.Show("Canvas"));
        Assert.Equal((int)SceneControl.SceneName.StartMenu, ActiveSceneIndex());
    }

    [Fact]
    public void GameWin_ShowsItsTextThenTheStartMenu()
    {
        using var game = new GameRunner();
        game.NewGame();
        game.FinishDialogue();
        // Winning shows its own text, and the start menu follows within five more seconds.
        GameManager.Instance.GameWin();
        game.Wait(1);
        Assert.Contains("未完待续", game.Show("Canvas_Overlay/BlackScreen"));
        game.Wait(5);
        Assert.Equal((int)SceneControl.SceneName.StartMenu, ActiveSceneIndex());
    }

    static int ActiveSceneIndex() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex;
}
