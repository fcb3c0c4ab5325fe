using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The hub's places run through the start: training, exploring, shops, elder, blacksmith and its
/// flare, crafting and the bag, then the rules they rest on.
/// </summary>
public sealed class PlacesTests : IDisposable
{
    readonly GameRunner g = new GameRunner();

    public void Dispose() => g.Dispose();

    /// <summary>A new game with every hub button shown; nextDay gives the day's actions (no night plot).</summary>
    void Start(bool nextDay = true)
    {
        g.NewGame();
        g.FinishDialogue();
        g.Run("call NormalCheat.OpenAll");
        if (nextDay)
        {
            g.Data.NextDay();
        }
        g.Wait(1);
    }

    /// <summary>Clicks the hub button; a plot waiting there plays first, then a second click opens the window.</summary>
    void Open(string button, string window)
    {
        for (int i = 0; i < 2 && !Shown("Canvas/" + window); i++)
        {
            g.Run("call NormalCheat.OpenAll", "click Canvas/BaseScene/" + button);
            g.Wait(1);
            g.FinishDialogue();
        }
        Assert.True(Shown("Canvas/" + window), window + " not open");
    }

    bool Shown(string path) => !g.Show(path).StartsWith("nothing shown");

    string Text(string path) => g.Get<UnityEngine.UI.Text>(path).text;

    string Warning => g.Show("Canvas_Overlay/WarningMsg");

    string[] Slots(string path) => Engine.Lookup(path).transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name).ToArray();

    void Click(params string[] paths)
    {
        foreach (string path in paths)
        {
            Assert.Equal(string.Empty, g.Run("click " + path));
            g.Wait(2);
        }
    }

    [Fact]
    public void TrainingHallAndColdPool_RaiseTheirMaxima_ThenRefuseOnLowHunger()
    {
        Start();
        Open("WuGuanButton", "WuGuanWindow");
        g.Data.Hunger = 45;
        int maxTili = g.Data.MaxTili;
        Click("Canvas/WuGuanWindow/XiuLianButton", "Canvas/WuGuanWindow/XiuLianButton");
        Assert.InRange(g.Data.MaxTili - maxTili, 2, 6);
        Assert.Equal(("15", "3", g.Data.MaxTili.ToString()), (Text("Canvas/WuGuanWindow/HungerText/Value"), Text("Canvas/WuGuanWindow/ActionText/Value"), Text("Canvas/WuGuanWindow/TiliText/Value")));
        Click("Canvas/WuGuanWindow/XiuLianButton");
        Assert.Contains("饱腹值太低", Warning);
        Assert.Equal((15, 3), (g.Data.Hunger, g.Data.CurrentAction));

        Click("Canvas/WuGuanWindow/Close");
        Open("HanTanButton", "HanTanWindow");
        g.Data.Hunger = 50;
        int maxNeili = g.Data.MaxNeili;
        Click("Canvas/HanTanWindow/XiuLianButton");
        Assert.InRange(g.Data.MaxNeili - maxNeili, 1, 3);
        Assert.Equal(g.Data.MaxNeili.ToString(), Text("Canvas/HanTanWindow/NeiliText/Value"));
        Assert.Equal("35", Text("Canvas/HanTanWindow/HungerText/Value"));
    }

    [Fact]
    public void Exploring_ForestGivesMoneyAndMaterials_BackMountainMoneyOrAFight()
    {
        Start();
        Open("MiLinButton", "MilinWindow");
        while (g.Data.CurrentAction > 2) g.Data.UseActionPoint();
        int money = g.Data.Money, items = g.Data.OwnedItems.Values.Sum();
        Click("Canvas/MilinWindow/ExploreButton");
        string reward = Text("Canvas/MilinWindow/RewardPack/RewardMoney");
        Assert.Contains("获得金钱", reward);
        Assert.Contains("获得材料", reward);
        Click("Canvas/MilinWindow/ExploreButton");
        Assert.InRange(g.Data.Money - money, 8, 36);
        Assert.InRange(g.Data.OwnedItems.Values.Sum() - items, 2, 10);
        Assert.Equal("0", Text("Canvas/MilinWindow/ActionText/Value"));
        money = g.Data.Money;
        Click("Canvas/MilinWindow/ExploreButton");
        Assert.Contains("行动力不足", Warning);
        Assert.Equal(money, g.Data.Money);

        g.Data.NextDay();
        Click("Canvas/MilinWindow/Close");
        Open("MountButton", "BackMountWindow");
        money = g.Data.Money;
        Click("Canvas/BackMountWindow/ExploreButton");
        Assert.True(g.Data.Money > money || GameManager.Instance.tempDataBlock.IsMetEnemy);
    }

    [Fact]
    public void Shops_ShowFiveOfTheirPool_BuyTakesThePrice_NewSetNextDay()
    {
        Start();
        Open("MarketButton", "MarketWindow");
        string[] items = Slots("Canvas/MarketWindow/ItemPack");
        Assert.Equal(5, items.Distinct().Count());
        Assert.All(items, id => Assert.Equal(ItemLevel.white, DataBaseAccess.Instance.AllItems[id].itemLevel));
        SupplyInfo item = DataBaseAccess.Instance.GetSupply(items[0]);
        g.Data.Money = item.price * 2 + 1;
        Click("Canvas/MarketWindow/ItemPack/" + item.ID);
        Assert.StartsWith(item.Name, Text("Canvas/MarketWindow/DesPack/Text"));
        Click("Canvas/MarketWindow/BuyButton", "Canvas/MarketWindow/BuyButton");
        Assert.Equal((1, 2), (g.Data.Money, g.Data.OwnedItems[item.ID]));
        Assert.Contains("获得物品： " + item.Name, Warning);
        Click("Canvas/MarketWindow/BuyButton");
        Assert.Contains("金钱不足", Warning);
        Assert.Equal((1, 2), (g.Data.Money, g.Data.OwnedItems[item.ID]));

        Click("Canvas/MarketWindow/Close");
        g.Data.NextDay();
        EventManager.Instance.OnSendEvent("OpenWindow", WindowType.Market);
        Assert.NotEqual(items, Slots("Canvas/MarketWindow/ItemPack"));
    }

    [Fact]
    public void ElderWindow_OpensAndCloses()
    {
        Start(false);
        Open("OlderButton", "ElderWindow");
        Assert.Contains("老者", g.Show("Canvas/ElderWindow"));
        Click("Canvas/ElderWindow/Close");
        Assert.False(Shown("Canvas/ElderWindow"));
        Assert.Equal(GameMode.Normal, GameManager.Instance.GameMode);
    }

    [Fact]
    public void Blacksmith_RaisesACardByOneOrTwo_ThenRefusesWithoutMoney()
    {
        Start();
        Open("BlackSmithButton", "BlackSmithWindow");
        g.Data.Money = 65;
        int first = g.Data.BaseCards[0].value, third = g.Data.BaseCards[2].value;
        Click("Canvas/BlackSmithWindow/Cards/Card0", "Canvas/BlackSmithWindow/Cards/Card2");
        Assert.InRange(g.Data.BaseCards[0].value - first, 1, 2);
        Assert.InRange(g.Data.BaseCards[2].value - third, 1, 2);
        Assert.Equal(g.Data.BaseCards[0].value.ToString(), Text("Canvas/BlackSmithWindow/Cards/Card0/AttackCard(Clone)/Value"));
        Assert.Equal(("5", "3"), (Text("Canvas/BlackSmithWindow/MoneyText/Value"), Text("Canvas/BlackSmithWindow/ActionText/Value")));
        Click("Canvas/BlackSmithWindow/Cards/Card1");
        Assert.Contains("金钱不足", Warning);
        Assert.Equal((5, 3), (g.Data.Money, g.Data.CurrentAction));
    }

    [Fact]
    public void ForgingFlare_IsMadePlayedCollectedAndReused()
    {
        Start();
        Open("BlackSmithButton", "BlackSmithWindow");
        g.Data.Money = 100;
        g.Run("click Canvas/BlackSmithWindow/Cards/Card0");
        g.Wait(0.2f);
        VFXController flare = g.Get<VFXController>("Canvas/BlackSmithWindow/Cards/Card0/CraftingFlare(Clone)");
        Assert.Equal(VFXName.CraftingFlare, flare.vFXName);
        Assert.InRange(flare.GetComponent<CanvasGroup>().alpha, 0.01f, 0.99f);
        g.Wait(2);
        Assert.False(flare.gameObject.activeSelf);
        Assert.Equal("VFXManager", flare.transform.parent.name);
        g.Run("click Canvas/BlackSmithWindow/Cards/Card1");
        g.Wait(0.2f);
        Assert.Same(flare, g.Get<VFXController>("Canvas/BlackSmithWindow/Cards/Card1/CraftingFlare(Clone)"));
        Assert.True(flare.gameObject.activeInHierarchy);
    }

    [Fact]
    public void Crafting_ChosenRecipe_FreeTryThatMakesARecipe_AndOneThatMakesNothing()
    {
        Start();
        foreach (string id in new[] { "F004", "F005", "F002", "F003", "F001", "M001" }) g.Data.GetItem(id, 1, false);
        g.Data.AddRecipe("F101");
        Open("CraftingButton", "CraftSystemWindow");
        int row = Enumerable.Range(0, 6).First(i => Text("Canvas/CraftSystemWindow/BluePrintPack/BluePrintList/List/Row" + i) == "鲫鱼汤");
        Click("Canvas/CraftSystemWindow/BluePrintPack/BluePrintList/List/Row" + row);
        Assert.Equal(("鲫鱼", "山菇"), (Text("Canvas/CraftSystemWindow/ItemPack/Slot0/Name"), Text("Canvas/CraftSystemWindow/ItemPack/Slot1/Name")));
        Click("Canvas/CraftSystemWindow/ItemPack/CraftingButton");
        Assert.True(g.Data.OwnedItems.ContainsKey("F101"));
        Assert.False(g.Data.OwnedItems.ContainsKey("F004") || g.Data.OwnedItems.ContainsKey("F005"));

        Click("Canvas/CraftSystemWindow/Tag1");
        TryMaterials("F002", "F003");
        Assert.True(g.Data.OwnedItems.ContainsKey("F203"));
        Assert.False(g.Data.OwnedItems.ContainsKey("F002") || g.Data.OwnedItems.ContainsKey("F003"));
        TryMaterials("F001", "M001");
        Assert.Equal("Crossing", g.Get<ItemPack_CraftSytem>("Canvas/CraftSystemWindow/ItemPack").targetItemImage.sprite.name);
        Assert.True(g.Data.OwnedItems.ContainsKey("F001") && g.Data.OwnedItems.ContainsKey("M001"));
    }

    /// <summary>Clicks the materials in the crafting bag tab (medicine listed before food), then the craft button.</summary>
    void TryMaterials(params string[] ids)
    {
        List<string> owned = g.Data.OwnedMedi.Keys.Concat(g.Data.OwnedFood.Keys).ToList();
        foreach (string id in ids) g.Run("click Canvas/CraftSystemWindow/InventoryPack/List/Slot" + owned.IndexOf(id));
        g.Run("click Canvas/CraftSystemWindow/ItemPack/CraftingButton");
        g.Wait(0.2f);
    }

    [Fact]
    public void Bag_UsesAFoodAndAMedicine_AndLearnsAMiji()
    {
        Start();
        foreach (string id in new[] { "F001", "M001", "K001" }) g.Data.GetItem(id, 1, false);
        (int hunger, int health) = (g.Data.Hunger, g.Data.Health);
        int[] counts = new[] { "F001", "M001" }.Select(id => g.Data.OwnedItems[id]).ToArray();
        Open("InventoryButton", "InventoryWindow");
        Click("Canvas/InventoryWindow/ItemPack/F001");
        Assert.Contains("馒头\\n镇上蒸笼里刚出锅的白面馒头，管饱。\\n饱腹 +15", g.Show("Canvas_Overlay/ToolTipModule"));
        Click("Canvas_Overlay/ToolTipModule/Panel/ConfirmButton", "Canvas/InventoryWindow/ItemPack/M001", "Canvas_Overlay/ToolTipModule/Panel/ConfirmButton",
              "Canvas/InventoryWindow/ItemPack/K001", "Canvas_Overlay/ToolTipModule/Panel/ConfirmButton");
        Assert.Equal((hunger + 15, health + 10), (g.Data.Hunger, g.Data.Health));
        Assert.Contains("K001", g.Data.LearnedMiji);
        Assert.DoesNotContain("K001", g.Data.OwnedMiji);
        Assert.Equal(counts.Select(n => n - 1), new[] { "F001", "M001" }.Select(id => g.Data.OwnedItems.GetValueOrDefault(id)));
        Assert.DoesNotContain("K001", Slots("Canvas/InventoryWindow/ItemPack"));
        Assert.Contains("习得秘籍：《长拳》", Warning);
    }

    [Fact]
    public void Refusals_NoActionsStopsTrainingAndForging_HungerMustExceedTheCost()
    {
        Start();
        Open("HanTanButton", "HanTanWindow");
        g.Data.Hunger = StaticData.TrainHungerCost;
        Click("Canvas/HanTanWindow/XiuLianButton");
        Assert.Contains("饱腹值太低", Warning);
        g.Data.Hunger = StaticData.TrainHungerCost + 1;
        Click("Canvas/HanTanWindow/XiuLianButton");
        Assert.Equal(1, g.Data.Hunger);
        while (g.Data.CurrentAction > 0) g.Data.UseActionPoint();
        g.Data.Hunger = 80;
        Click("Canvas/HanTanWindow/XiuLianButton");
        Assert.Contains("行动力不足", Warning);
        Click("Canvas/HanTanWindow/Close");
        Open("BlackSmithButton", "BlackSmithWindow");
        g.Data.Money = 100;
        Click("Canvas/BlackSmithWindow/Cards/Card0");
        Assert.Contains("行动力不足", Warning);
        Assert.Equal((80, 100), (g.Data.Hunger, g.Data.Money));
    }

    [Fact]
    public void ShopPick_IsWeightedByLevel_WithoutRepeats()
    {
        Start();
        Open("DocButton", "DoctorWindow");
        DoctorWindow doctor = g.Get<DoctorWindow>("Canvas/DoctorWindow");
        Dictionary<ItemLevel, int> seen = new Dictionary<ItemLevel, int> { [ItemLevel.green] = 0, [ItemLevel.blue] = 0, [ItemLevel.purple] = 0 };
        for (int i = 0; i < 200; i++)
        {
            doctor.ShowItems();
            string[] items = Slots("Canvas/DoctorWindow/ItemPack");
            Assert.Equal(5, items.Distinct().Count());
            foreach (string id in items)
            {
                Assert.Equal(ItemType.Medicine, DataBaseAccess.Instance.AllItems[id].type);
                seen[DataBaseAccess.Instance.AllItems[id].itemLevel]++;
            }
        }
        Assert.True(seen[ItemLevel.green] > seen[ItemLevel.blue] && seen[ItemLevel.blue] > seen[ItemLevel.purple] && seen[ItemLevel.purple] > 0);
    }

    [Theory]
    [InlineData("F003,F002", "F203")]
    [InlineData("F005,F002,F003", "F201")]
    [InlineData("F002,F003,F006", null)]
    [InlineData("M005,M002", "M102")]
    public void RecipeMatching_AnyOrder_EveryMaterialAndNoExtra(string tried, string made)
    {
        Start();
        Open("CraftingButton", "CraftSystemWindow");
        string[] materials = tried.Split(',');
        foreach (string id in materials) g.Data.GetItem(id, 1, false);
        ItemPack_CraftSytem pack = g.Get<ItemPack_CraftSytem>("Canvas/CraftSystemWindow/ItemPack");
        pack.triedItems.AddRange(materials);
        pack.OnClickCraftingButton();
        Assert.Equal(made == null, materials.All(g.Data.OwnedItems.ContainsKey));
        Assert.True(made == null || g.Data.OwnedItems.ContainsKey(made));
    }

    [Fact]
    public void Forge_AddsOneOrTwo_ForThirtyMoneyAndAnAction()
    {
        Start();
        Open("BlackSmithButton", "BlackSmithWindow");
        HashSet<int> gains = new HashSet<int>();
        for (int i = 0; i < 12; i++)
        {
            g.Data.NextDay();
            (int value, int actions) = (g.Data.BaseCards[3].value, g.Data.CurrentAction);
            g.Data.Money = 40;
            Click("Canvas/BlackSmithWindow/Cards/Card3");
            gains.Add(g.Data.BaseCards[3].value - value);
            Assert.Equal((10, actions - 1), (g.Data.Money, g.Data.CurrentAction));
        }
        Assert.Equal(new HashSet<int> { 1, 2 }, gains);
    }

    [Fact]
    public void UsingItems_BonusesRecoveriesStatsAndCures_InBattleOnlyCombatItemsForAStrategyPoint()
    {
        Start();
        foreach (string id in new[] { "M301", "F102", "M005", "M001", "F001" }) g.Data.GetItem(id, 1, false);
        g.Data.Health = 100;
        g.Data.GetStat(StatType.Poisoned, 2);
        Open("InventoryButton", "InventoryWindow");
        foreach (string id in new[] { "M301", "F102", "M005" }) Click("Canvas/InventoryWindow/ItemPack/" + id, "Canvas_Overlay/ToolTipModule/Panel/ConfirmButton");
        Assert.Equal((110, 110), (g.Data.Health, g.Data.MaxHealth));
        Assert.Equal(1, g.Data.Stats.stats[StatType.Filled]);
        Assert.False(g.Data.Stats.stats.ContainsKey(StatType.Poisoned));
        Click("Canvas/InventoryWindow/Close");

        g.Data.Health = 50;
        EventManager.Instance.OnSendEvent("StartBattle", 1);
        g.Wait(2);
        Click("Canvas/BattleScene/InventoryPack/InventoryButton");
        Assert.Equal(new[] { "M001" }, Slots("Canvas/BattleScene/InventoryPack/InBattleInventoryWindow/ItemPack"));
        g.Get<BattleSceneUI>("Canvas/BattleScene").ChangeStrPoint(-1);
        Click("Canvas/BattleScene/InventoryPack/InBattleInventoryWindow/ItemPack/M001", "Canvas_Overlay/ToolTipModule/Panel/ConfirmButton");
        Assert.Equal((60, "0/4", "60/110"), (g.Data.Health, Text("Canvas/BattleScene/GongliPack/StrPoint/Value"), Text("Canvas/BattleScene/PlayerHealthBar/Value")));
        g.Data.GetItem("M001", 1, false);
        Click("Canvas/BattleScene/InventoryPack/InBattleInventoryWindow/Close", "Canvas/BattleScene/InventoryPack/InventoryButton");
        Click("Canvas/BattleScene/InventoryPack/InBattleInventoryWindow/ItemPack/M001", "Canvas_Overlay/ToolTipModule/Panel/ConfirmButton");
        Assert.Contains("策略点不足", Warning);
        Assert.Equal((60, GameMode.Battle), (g.Data.Health, GameManager.Instance.GameMode));
    }
}
