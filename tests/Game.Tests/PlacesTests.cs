/*
 * Tests that drive the hub's places through a GameRunner. Each test starts a new game, opens a
 * place's window through its scene button, clicks UI paths and then asserts on GameData fields,
 * on-screen text and the warning overlay. The `win` field holds the open window's path prefix.
 * Open sets it, or a test assigns it directly, and Path, Text, Slots, Press and Click use it to
 * resolve relative paths, so a window must be opened before those helpers are used. xUnit builds a
 * new instance for each test, so each test gets a fresh runner, and Dispose resets the engine
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The hub's places run through the start, one test a place, then the rules they rest on.</summary>
public sealed class PlacesTests : IDisposable
{
    /// <summary>
    /// The path starts with "Canvas", so Path returns it unchanged whichever window is open.
    /// Clicking it confirms the item shown in the tooltip.
    /// </summary>
    const string Confirm = "Canvas_Overlay/ToolTipModule/Panel/ConfirmButton";
    /// <summary>
    /// The runner is created with its default seed, so random shop picks and rewards repeat from
    /// run to run.
    /// </summary>
    readonly GameRunner g = new GameRunner();
    /// <summary>
    /// The open window's path with a trailing slash, so Path can append child paths to it directly.
    /// </summary>
    string win;

    /// <summary>
    /// Runs after each test; the runner resets the engine and deletes its save folder.
    /// </summary>
    public void Dispose() => g.Dispose();

    /// <summary>A new game; nextDay gives the day's actions without the night's plot.</summary>
    void Start(bool nextDay = true)
    {
        // Plays the opening dialogue through, so the hub is idle before any place is clicked.
        g.NewGame();
        g.FinishDialogue();
        // NextDay is called on the data instead of sleeping, which moves to the next day without
        // the night's plot playing.
        if (nextDay) g.Data.NextDay();
        g.Wait(1);
    }

    /// <summary>A plot waiting at the place plays first, and the window opens when it ends.</summary>
    void Open(string button, string window)
    {
        win = "Canvas/" + window + "/";
        // A first click may play a plot waiting at the place instead of opening the window. The
        // loop therefore finishes that dialogue and, if the window is still not shown, clicks once
        // more. It makes at most two tries. Show prints text starting with "nothing" for a path
        // that is not shown.
        for (int i = 0; i < 2 && g.Show(win).StartsWith("nothing"); i++)
        {
            g.Run("call NormalCheat.OpenAll", "click Canvas/BaseScene/" + button);
            g.Wait(1);
            g.FinishDialogue();
        }
        // If the window is still not shown after both tries, the test fails and the message names
        // that window.
        Assert.False(g.Show(win).StartsWith("nothing"), window + " not open");
    }

    /// <summary>Paths under the open window unless they start at a root.</summary>
    string Path(string path) => path.StartsWith("Canvas") ? path : win + path;

    /// <summary>
    /// Reads the first Text component at the path.
    /// </summary>
    string Text(string path) => g.Get<UnityEngine.UI.Text>(Path(path)).text;

    /// <summary>
    /// The overlay's printed text. Refusals and rewards are checked with Contains, because it may
    /// hold more than the one message.
    /// </summary>
    string Warning => g.Show("Canvas_Overlay/WarningMsg");

    /// <summary>
    /// GetValueOrDefault gives 0 for an id never owned, so callers need no key check.
    /// </summary>
    int Count(string id) => g.Data.OwnedItems.GetValueOrDefault(id);

    bool Has(string id) => Count(id) > 0;

    /// <summary>
    /// Slot children are named by item id. Only active children count, so the result is the ids
    /// actually on display, in child order.
    /// </summary>
    string[] Slots(string path) => Engine.Lookup(Path(path)).transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name).ToArray();

    /// <summary>
    /// Returns what the click printed and does not wait. Use it where timing matters, as in the
    /// flare and free-try steps.
    /// </summary>
    string Press(string path) => g.Run("click " + Path(path));

    void Click(params string[] paths)
    {
        foreach (string path in paths)
        {
            // A click that prints anything fails the test at once, for example when its target is
            // missing.
            Assert.Equal(string.Empty, Press(path));
            // Two seconds let the click's effects and animations finish before the next click or
            // assertion.
            g.Wait(2);
        }
    }

    [Fact]
    public void TrainingHallAndColdPool_RaiseTheirMaxima_ThenRefuseOnLowHunger()
    {
        Start();
        Open("WuGuanButton", "WuGuanWindow");
        (g.Data.Hunger, int maxTili) = (45, g.Data.MaxTili);
        Click("XiuLianButton", "XiuLianButton");
        // Two trainings together raise the maximum by 2 to 6, that is 1 to 3 each.
        Assert.InRange(g.Data.MaxTili - maxTili, 2, 6);
        // The labels must show the data after training: hunger 15, three actions left (one used
        // for each training) and the new maximum.
        Assert.Equal(("15", "3", g.Data.MaxTili.ToString()), (Text("HungerText/Value"), Text("ActionText/Value"), Text("TiliText/Value")));
        Click("XiuLianButton");
        // At 15 hunger equals the cost, and the Refusals test shows that hunger must exceed the
        // cost, so this third training is refused.
        Assert.Contains("饱腹值太低", Warning);
        // A refused training changes neither hunger nor actions.
        Assert.Equal((15, 3), (g.Data.Hunger, g.Data.CurrentAction));

        Click("Close");
        Open("HanTanButton", "HanTanWindow");
        (g.Data.Hunger, int maxNeili) = (50, g.Data.MaxNeili);
        Click("XiuLianButton");
        Assert.InRange(g.Data.MaxNeili - maxNeili, 1, 3);
        Assert.Equal((g.Data.MaxNeili.ToString(), "35"), (Text("NeiliText/Value"), Text("HungerText/Value")));
    }

    [Fact]
    public void Exploring_ForestGivesMoneyAndMaterials_BackMountainMoneyOrAFight()
    {
        Start();
        Open("MiLinButton", "MilinWindow");
        while (g.Data.CurrentAction > 2) g.Data.UseActionPoint();
        (int money, int items) = (g.Data.Money, g.Data.OwnedItems.Values.Sum());
        Click("ExploreButton");
        // The reward text holds a money line, then a material line ending in X1 or X2.
        Assert.Matches("^获得金钱： \\d+\\n获得材料： .+ X[12]\\n", Text("RewardPack/RewardMoney"));
        Click("ExploreButton");
        // Two explorations together bring 8 to 36 money and 2 to 10 items.
        Assert.InRange(g.Data.Money - money, 8, 36);
        Assert.InRange(g.Data.OwnedItems.Values.Sum() - items, 2, 10);
        Assert.Equal("0", Text("ActionText/Value"));
        money = g.Data.Money;
        Click("ExploreButton");
        Assert.Contains("行动力不足", Warning);
        // A refused exploration gives no money.
        Assert.Equal(money, g.Data.Money);

        // A new day gives the back mountain actions to spend.
        g.Data.NextDay();
        Click("Close");
        Open("MountButton", "BackMountWindow");
        money = g.Data.Money;
        Click("ExploreButton");
        // The back mountain either pays money or sets the met-enemy flag, so the check accepts
        // either outcome.
        Assert.True(g.Data.Money > money || GameManager.Instance.tempDataBlock.IsMetEnemy);
    }

    [Fact]
    public void Shops_ShowFiveOfTheirPool_BuyTakesThePrice_NewSetNextDay()
    {
        Start();
        Open("MarketButton", "MarketWindow");
        string[] items = Slots("ItemPack");
        // The market shows five different items, all of white level.
        Assert.Equal(5, items.Distinct().Count());
        Assert.All(items, id => Assert.Equal(ItemLevel.white, DataBaseAccess.Instance.GetSupply(id).itemLevel));
        SupplyInfo item = DataBaseAccess.Instance.GetSupply(items[0]);
        // Money for exactly two purchases plus 1: two buys leave 1, and that is below any price.
        g.Data.Money = item.price * 2 + 1;
        Click("ItemPack/" + item.ID);
        // Selecting a slot fills the description panel, beginning with the item's name.
        Assert.StartsWith(item.Name, Text("DesPack/Text"));
        Click("BuyButton", "BuyButton");
        // Two purchases leave money at 1 and put two of the item in the bag.
        Assert.Equal((1, 2), (g.Data.Money, Count(item.ID)));
        Assert.Contains("获得物品： " + item.Name, Warning);
        Click("BuyButton");
        Assert.Contains("金钱不足", Warning);
        // A refused purchase takes no money and gives no item.
        Assert.Equal((1, 2), (g.Data.Money, Count(item.ID)));

        Click("Close");
        g.Data.NextDay();
        // The market is opened by event instead of the scene button. Its slots must then differ
        // from the previous day's five.
        EventManager.Instance.OnSendEvent(EventCode.OpenWindow, WindowType.Market);
        Assert.NotEqual(items, Slots("ItemPack"));
    }

    [Fact]
    public void Elder_PlaysHisDialogue_AndKeepsItInThePool()
    {
        // No NextDay call, so the elder is visited on the game's first day.
        Start(false);
        g.Run("click Canvas/BaseScene/OlderButton");
        g.Wait(1);
        Assert.True(g.Talking);
        Assert.Contains("又来看老夫", g.Show("Canvas/PlotTalk"));
        g.FinishDialogue();
        Assert.Equal(GameMode.Normal, GameManager.Instance.GameMode);
        // Playing the elder's dialogue neither marks plot 6 finished nor takes it out of the
        // random pool.
        Assert.DoesNotContain((PlotName)6, g.Data.FinishedPlot);
        Assert.Contains(PlotSystem.Instance.allAvailableRanStory, p => p.Index == (PlotName)6);

        // The elder is visited for the day: a second click finds no window of his.
        g.Run("click Canvas/BaseScene/OlderButton");
        g.Wait(1);
        Assert.False(g.Talking);
        Assert.Equal(GameMode.Normal, GameManager.Instance.GameMode);
    }

    [Fact]
    public void Blacksmith_RaisesACardByOneOrTwo_ThenRefusesWithoutMoney()
    {
        Start();
        Open("BlackSmithButton", "BlackSmithWindow");
        (g.Data.Money, int first, int third) = (65, g.Data.BaseCards[0].value, g.Data.BaseCards[2].value);
        Click("Cards/Card0", "Cards/Card2");
        // Each forging raises its card's value by 1 or 2.
        Assert.InRange(g.Data.BaseCards[0].value - first, 1, 2);
        Assert.InRange(g.Data.BaseCards[2].value - third, 1, 2);
        // The card's label shows its new value. Money reads 5 after two payments of 30, and
        // actions read 3 after one is used per forging.
        Assert.Equal((g.Data.BaseCards[0].value.ToString(), "5", "3"), (Text("Cards/Card0/AttackCard(Clone)/Value"), Text("MoneyText/Value"), Text("ActionText/Value")));
        Click("Cards/Card1");
        Assert.Contains("金钱不足", Warning);
        // The refused forging takes neither money nor an action.
        Assert.Equal((5, 3), (g.Data.Money, g.Data.CurrentAction));
    }

    [Fact]
    public void ForgingFlare_IsMadePlayedCollectedAndReused()
    {
        Start();
        Open("BlackSmithButton", "BlackSmithWindow");
        g.Data.Money = 100;
        // Press rather than Click, because the flare has to be checked 0.2 s in, mid-fade, before
        // Click's two-second wait.
        Press("Cards/Card0");
        g.Wait(0.2f);
        VFXController flare = g.Get<VFXController>(win + "Cards/Card0/CraftingFlare(Clone)");
        Assert.Equal(VFXName.CraftingFlare, flare.vFXName);
        // Alpha strictly between 0 and 1 shows the flare is partway through its fade.
        Assert.InRange(flare.GetComponent<CanvasGroup>().alpha, 0.01f, 0.99f);
        g.Wait(2);
        // Once it has played, the flare is hidden and moved back under VFXManager, ready for
        // reuse.
        Assert.False(flare.gameObject.activeSelf);
        Assert.Equal("VFXManager", flare.transform.parent.name);
        Press("Cards/Card1");
        g.Wait(0.2f);
        // A second forging takes the same flare object back from VFXManager instead of creating a
        // new one.
        Assert.Same(flare, g.Get<VFXController>(win + "Cards/Card1/CraftingFlare(Clone)"));
        Assert.True(flare.gameObject.activeInHierarchy);
    }

    [Fact]
    public void Crafting_ChosenRecipe_FreeTryThatMakesARecipe_AndOneThatMakesNothing()
    {
        Start();
        // The materials for the chosen recipe (F004, F005), for the free try that works (F002,
        // F003) and for the one that fails (F001, M001).
        foreach (string id in new[] { "F004", "F005", "F002", "F003", "F001", "M001" }) g.Data.GetItem(id, 1, false);
        g.Data.AddRecipe("F101");
        Open("CraftingButton", "CraftSystemWindow");
        // The recipe list order is not fixed, so the row showing this recipe's name is found among
        // the first six.
        int row = Enumerable.Range(0, 6).First(i => Text("BluePrintPack/BluePrintList/List/Row" + i) == "鲫鱼汤");
        Click("BluePrintPack/BluePrintList/List/Row" + row);
        // Choosing the recipe fills the two slots with its materials' names.
        Assert.Equal(("鲫鱼", "山菇"), (Text("ItemPack/Slot0/Name"), Text("ItemPack/Slot1/Name")));
        Click("ItemPack/CraftingButton");
        // Crafting gives F101 and uses up both materials.
        Assert.Equal((true, false, false), (Has("F101"), Has("F004"), Has("F005")));
        // The recipe's shared material list gains another F004. With only one F004 owned, the
        // recipe can no longer be made.
        DataBaseAccess.Instance.GetSupply("F101").craftingMat.Add("F004");
        g.Data.GetItem("F004", 1, false);
        g.Data.GetItem("F005", 1, false);
        Click("BluePrintPack/BluePrintList/List/Row" + row);
        // The craft button is disabled when the materials are not all owned.
        Assert.False(g.Get<UnityEngine.UI.Button>(win + "ItemPack/CraftingButton").interactable);

        // Tag1 is the free-try tab, where picked materials are matched against every recipe.
        Click("Tag1");
        TryMaterials("F002", "F003");
        // F002 with F003 matches a recipe: F203 is made and both materials are used up.
        Assert.Equal((true, false, false), (Has("F203"), Has("F002"), Has("F003")));
        TryMaterials("F001", "M001");
        // A try that matches no recipe shows the "Crossing" sprite as its target and keeps both
        // materials.
        Assert.Equal("Crossing", g.Get<ItemPack_CraftSytem>(win + "ItemPack").targetItemImage.sprite.name);
        Assert.True(Has("F001") && Has("M001"));
    }

    /// <summary>Picks materials in the bag tab (medicine listed before food), then crafts.</summary>
    void TryMaterials(params string[] ids)
    {
        // The bag tab lists medicines before foods, so an item's slot index is its position in
        // this combined key order.
        List<string> owned = g.Data.OwnedMedi.Keys.Concat(g.Data.OwnedFood.Keys).ToList();
        foreach (string id in ids) Press("InventoryPack/List/Slot" + owned.IndexOf(id));
        Press("ItemPack/CraftingButton");
        // A short wait lets the craft result show without Click's longer delay.
        g.Wait(0.2f);
    }

    [Fact]
    public void Bag_UsesAFoodAndAMedicine_AndLearnsAMiji()
    {
        Start();
        foreach (string id in new[] { "F001", "M001", "K001" }) g.Data.GetItem(id, 1, false);
        var (hunger, health, food, medicine) = (g.Data.Hunger, g.Data.Health, Count("F001"), Count("M001"));
        Open("InventoryButton", "InventoryWindow");
        Click("ItemPack/F001");
        // Clicking a food opens the tooltip with its description and its hunger bonus of +15.
        Assert.Contains("管饱。\\n饱腹 +15", g.Show("Canvas_Overlay/ToolTipModule"));
        // Confirms the food, then selects and confirms the medicine and then the miji.
        Click(Confirm, "ItemPack/M001", Confirm, "ItemPack/K001", Confirm);
        // Food adds 15 hunger and the medicine 10 health.
        Assert.Equal((hunger + 15, health + 10), (g.Data.Hunger, g.Data.Health));
        Assert.Equal((food - 1, medicine - 1), (Count("F001"), Count("M001")));
        Assert.Contains("K001", g.Data.LearnedMiji);
        // A learned miji leaves both the owned list and the bag's slots.
        Assert.DoesNotContain("K001", g.Data.OwnedMiji.Concat(Slots("ItemPack")));
        Assert.Contains("习得秘籍：《长拳》", Warning);
    }

    [Fact]
    public void Refusals_NoActionsStopsTrainingAndForging_HungerMustExceedTheCost()
    {
        Start();
        Open("HanTanButton", "HanTanWindow");
        // Hunger exactly at the cost is refused: the check needs hunger above the cost.
        g.Data.Hunger = StaticData.TrainHungerCost;
        Click("XiuLianButton");
        Assert.Contains("饱腹值太低", Warning);
        g.Data.Hunger = StaticData.TrainHungerCost + 1;
        Click("XiuLianButton");
        // One point above the cost trains and leaves exactly 1 hunger.
        Assert.Equal(1, g.Data.Hunger);
        while (g.Data.CurrentAction > 0) g.Data.UseActionPoint();
        g.Data.Hunger = 80;
        Click("XiuLianButton");
        Assert.Contains("行动力不足", Warning);
        Click("Close");
        Open("BlackSmithButton", "BlackSmithWindow");
        g.Data.Money = 100;
        Click("Cards/Card0");
        Assert.Contains("行动力不足", Warning);
        // Neither refusal spent hunger or money.
        Assert.Equal((80, 100), (g.Data.Hunger, g.Data.Money));
    }

    [Fact]
    public void ShopPick_IsWeightedByLevel_WithoutRepeats()
    {
        Start();
        Open("DocButton", "DoctorWindow");
        // Counts picks by item level, indexed by the level's int value, which runs 0 to 3.
        int[] seen = new int[4];
        for (int i = 0; i < 200; i++)
        {
            // ShowItems draws a new set of five each time, so 200 calls give 1000 picks.
            g.Get<DoctorWindow>(win).ShowItems();
            string[] items = Slots("ItemPack");
            Assert.Equal(5, items.Distinct().Count());
            foreach (ItemBase item in items.Select(id => DataBaseAccess.Instance.AllItems[id]))
            {
                Assert.Equal(ItemType.Medicine, item.type);
                seen[(int)item.itemLevel]++;
            }
        }
        // Level 0 is never picked, and the higher levels come up less and less often but at least
        // once. On failure the message lists the four counts.
        Assert.True(seen[0] == 0 && seen[1] > seen[2] && seen[2] > seen[3] && seen[3] > 0, string.Join(",", seen));
    }

    [Theory]
    [InlineData("F003,F002", "F203")]
    [InlineData("F002,F003,F006", null)]
    [InlineData("M005,M002", "M102")]
    public void RecipeMatching_AnyOrder_EveryMaterialAndNoExtra(string tried, string made)
    {
        Start();
        Open("CraftingButton", "CraftSystemWindow");
        string[] materials = tried.Split(',');
        foreach (string id in materials) g.Data.GetItem(id, 1, false);
        ItemPack_CraftSytem pack = g.Get<ItemPack_CraftSytem>(win + "ItemPack");
        // Fills the tried materials directly and calls the craft handler, bypassing the slot
        // clicks.
        pack.triedItems.AddRange(materials);
        pack.OnClickCraftingButton();
        // If a recipe is made, at least one material is used up; if none matches, every material
        // is kept. The second case adds a third material to a working pair, and the extra one
        // blocks the match.
        Assert.Equal(made == null, materials.All(Has));
        Assert.True(made == null || Has(made));
    }

    [Fact]
    public void UsingItems_BonusesStatsAndCures_InBattleOnlyCombatItemsForAStrategyPoint()
    {
        Start();
        foreach (string id in new[] { "M301", "F102", "M005", "M001", "F001" }) g.Data.GetItem(id, 1, false);
        g.Data.Health = 100;
        // Poison is applied so the cure can be checked.
        g.Data.GetStat(StatType.Poisoned, 2);
        Open("InventoryButton", "InventoryWindow");
        foreach (string id in new[] { "M301", "F102", "M005" }) Click("ItemPack/" + id, Confirm);
        // The three items together raise health and max health to 110 and add one Filled stat.
        Assert.Equal((110, 110, 1), (g.Data.Health, g.Data.MaxHealth, g.Data.Stats.stats[StatType.Filled]));
        // The cure removes the Poisoned entry entirely, not just its count.
        Assert.False(g.Data.Stats.stats.ContainsKey(StatType.Poisoned));
        Click("Close");

        g.Data.Health = 50;
        // Starts a battle by event; win is then set by hand, because the battle inventory is not
        // opened through Open.
        EventManager.Instance.OnSendEvent(EventCode.StartBattle, 1);
        g.Wait(2);
        win = "Canvas/BattleScene/InventoryPack/";
        Click("InventoryButton");
        // In battle the inventory lists only the combat item, though other bought items are still
        // owned.
        Assert.Equal(new[] { "M001" }, Slots("InBattleInventoryWindow/ItemPack"));
        // Takes one strategy point away, so after the item is used the counter reads 0/4 and the
        // second use is refused.
        g.Get<BattleSceneUI>("Canvas/BattleScene").ChangeStrPoint(-1);
        Click("InBattleInventoryWindow/ItemPack/M001", Confirm);
        // The medicine heals 10 (50 → 60), and both the counter and the health bar update.
        Assert.Equal((60, "0/4", "60/110"), (g.Data.Health, Text("Canvas/BattleScene/GongliPack/StrPoint/Value"), Text("Canvas/BattleScene/PlayerHealthBar/Value")));
        g.Data.GetItem("M001", 1, false);
        Click("InBattleInventoryWindow/Close", "InventoryButton", "InBattleInventoryWindow/ItemPack/M001", Confirm);
        Assert.Contains("策略点不足", Warning);
        // A refused use leaves health unchanged and the battle still running.
        Assert.Equal((60, GameMode.Battle), (g.Data.Health, GameManager.Instance.GameMode));
    }
}
