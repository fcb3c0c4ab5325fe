/*
 * Starts the game through a fresh GameRunner and checks that each database loads and logs its
 * line, that the item tables agree with each other, and how the database lookups answer unknown
 * ids. These tests read DataBaseAccess and PlotSystem through their singleton instances.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The game's data and assets, loaded through the start.</summary>
public class DataTests
{
    [Fact]
    public void TheStartLoadsEachDatabaseAndTheSceneAssets()
    {
        using var game = new GameRunner();
        Assert.Contains(Engine.Log, l => l.StartsWith("Item database has been load, total items: "));
        // The card count of 10 and the special-item count of 15 are fixed by the loaded data.
        Assert.Contains(Engine.Log, l => l.StartsWith("Cards database has been load, total cards: 10"));
        Assert.Contains(Engine.Log, l => l.StartsWith("Speical Item database has been load, total cards: 15"));
        Assert.Contains(Engine.Log, l => l.StartsWith("读取对话"));
        Assert.DoesNotContain(Engine.Log, l => l.StartsWith("Error") || l.StartsWith("Exception"));

        DataBaseAccess db = DataBaseAccess.Instance;
        // AllItems holds as many entries as the food, medicine, miji and special tables together.
        // Every crafting material of a food or medicine is a known item id.
        Assert.Equal(db.AllFood.Count + db.AllMedis.Count + db.AllMiji.Count + db.AllSepcialItems.Count, db.AllItems.Count);
        foreach (SupplyInfo supply in db.AllFood.Values.Concat(db.AllMedis.Values))
            Assert.All(supply.craftingMat, id => Assert.True(db.AllItems.ContainsKey(id)));

        game.NewGame();
        // Plot data is loaded only once a new game begins, which shows in this log line.
        Assert.Contains(Engine.Log, l => l == "12 放水的海铁匠" || l.EndsWith(" 放水的海铁匠"));
        PlotSystem plots = PlotSystem.Instance;
        Assert.Equal(PlotName.主线, plots.mainPlotStory.Index);
        Assert.IsType<StoryBase_NoChoose>(plots.mainPlotStory.stories[0].story[0]);
        Assert.NotEmpty(plots.allAvailableRanStory);
        Assert.NotEmpty(plots.allAvailableSeqStory.Concat(plots.PriorSeqStory));
    }

    [Fact]
    public void LookupRules_NoSupplyIsNull_UnknownCardOrSpecialIsNull_UnknownTalkThrows()
    {
        using var game = new GameRunner();
        DataBaseAccess db = DataBaseAccess.Instance;
        // A miji id is not a supply: the lookup returns null and writes this exact log line.
        Assert.Null(db.GetSupply("K001"));
        Assert.Contains("Error: Not a supply", Engine.Log);
        Assert.NotNull(db.GetSupply("F001"));
        Assert.Null(db.GetCard("none"));
        Assert.Null(db.GetSpeicalItem("none"));
        // Unlike cards and special items, an unknown talk id throws instead of returning null.
        Assert.Throws<KeyNotFoundException>(() => db.GetPlotTalk("none"));
        Assert.Equal(TalkID.第一章主角苏醒.ToString(), db.GetPlotTalk("第一章主角苏醒").ID);
    }
}
