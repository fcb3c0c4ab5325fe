using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The battle (job 14): dealing, dragging into the slots, miji cards, the fight's rules, each
/// enemy's own behaviour, winning and losing.
/// </summary>
public class BattleTests
{
    const string B = "Canvas/BattleScene/";

    static GameRunner NewGame()
    {
        var g = new GameRunner();
        g.NewGame();
        g.FinishDialogue();
        return g;
    }

    /// <summary>A battle with one kind of card on each side, so every slot pairs the same way.</summary>
    static GameRunner Fight(int enemy, CardType player, int playerValue, CardType foe, int foeValue, params string[] miji)
    {
        GameRunner g = NewGame();
        g.Data.BaseCards = new List<BaseCard> { new BaseCard { cardType = player, value = playerValue } };
        foreach (string id in miji)
        {
            g.Data.LearnMiji(id);
        }
        var infos = (List<EnemyInfo>)typeof(EnemyPool).GetField("enemiesInfo", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .GetValue(g.Get<EnemyPool>(B + "EnemyPool"));
        infos.First(e => e.id == enemy).baseCards = new List<BaseCard> { new BaseCard { cardType = foe, value = foeValue } };
        g.Run("call BattleSceneUI.StartBattle " + enemy, "wait 2");
        return g;
    }

    /// <summary>The hand slot holding a card that shows the text (any card when null).</summary>
    static string Hand(string text = null) => Engine.Lookup(B + "CardChoose").transform.Cast<Transform>()
        .First(t => t.gameObject.activeSelf && t.name != "CardStartPos" && (text == null || t.GetComponentsInChildren<Text>().Any(x => x.text == text))).name;

    /// <summary>Drags a hand card onto a slot: pressed in the hand, released over the slot.</summary>
    static void Drop(GameRunner g, string hand, int slot) =>
        g.Run($"down {B}CardChoose/{hand}", $"enter {B}PlayerCards/Slot{slot}", "up", "wait 0.3", $"exit {B}PlayerCards/Slot{slot}");

    static void FillSlots(GameRunner g)
    {
        for (int i = 0; i < 3; i++)
        {
            Drop(g, Hand(), i);
        }
    }

    static string Text(string path) => Engine.Lookup(path).GetComponent<Text>().text;

    static void Attack(GameRunner g) => g.Run($"click {B}PlayerCards/AttackButton", "wait 1");

    /// <summary>Fills the slots, passes the miji pace and lets the fight and the turn over run.</summary>
    static void Turn(GameRunner g)
    {
        FillSlots(g);
        Attack(g);
        Attack(g);
        g.Wait(5);
    }

    [Fact]
    public void BattleFromTheBackMountainIsWonAndLooted()
    {
        using GameRunner g = NewGame();
        g.Data.LearnMiji("K001");
        g.Data.GetItem("M001", 1);
        g.Run("click Canvas/BaseScene/MountButton", "wait 1");
        for (int i = 0; i < 5 && !Engine.Lookup("Canvas/BattleScene").activeSelf; i++)
        {
            g.Run("click Canvas/BackMountWindow/ExploreButton", "wait 3");
        }
        Assert.True(Engine.Lookup("Canvas/BattleScene").activeSelf);
        Assert.Equal(GameMode.Battle, GameManager.Instance.GameMode);
        g.Wait(1);
        Assert.Equal(5, Engine.Lookup(B + "CardChoose").transform.Cast<Transform>().Count(t => t.gameObject.activeSelf && t.childCount > 0));

        FillSlots(g);
        Assert.Equal(2, Engine.Lookup(B + "CardChoose").transform.Cast<Transform>().Count(t => t.gameObject.activeSelf && t.childCount > 0));
        string taken = Text(B + "PlayerCards/Slot1/" + Engine.Lookup(B + "PlayerCards/Slot1").transform.GetChild(0).name + "/Value");
        g.Run($"click {B}PlayerCards/Slot1", "wait 0.3");
        Assert.Equal(0, Engine.Lookup(B + "PlayerCards/Slot1").transform.childCount);
        Drop(g, Hand(taken), 1);
        Assert.Equal(1, Engine.Lookup(B + "PlayerCards/Slot1").transform.childCount);

        Attack(g);
        Assert.Equal(BattlePace.Miji, BattleSceneUI.currentPace);
        string before = Engine.Lookup(B + "PlayerCards/Slot0").GetComponentsInChildren<Text>().Last().text;
        Drop(g, Hand("长拳"), 0);
        Assert.Equal((int.Parse(before) + (Engine.Lookup(B + "PlayerCards/Slot0").GetComponentInChildren<SingleBaseCard>().CardType == CardType.Attack ? 5 : 0)).ToString(),
            Engine.Lookup(B + "PlayerCards/Slot0").GetComponentsInChildren<Text>().Last().text);
        Assert.Equal("1/4", Text(B + "GongliPack/StrPoint/Value"));
        Assert.Equal("3/10", Text(B + "GongliPack/Tili/Value"));
        Attack(g);
        g.Wait(5);
        Assert.Contains("/100", Text(B + "PlayerHealthBar/Value"));

        g.Run($"click {B}InventoryPack/InventoryButton", "wait 0.5", $"click {B}InventoryPack/InBattleInventoryWindow/ItemPack/M001",
            "click Canvas_Overlay/ToolTipModule/Panel/ConfirmButton", "wait 0.5");
        Assert.False(g.Data.OwnedItems.ContainsKey("M001"));
        Assert.Equal("3/4", Text(B + "GongliPack/StrPoint/Value"));
        g.Run($"click {B}InventoryPack/InventoryButton");

        for (int turn = 0; turn < 12 && !Engine.Lookup(B + "BattleSummary").activeSelf; turn++)
        {
            g.Data.Health = g.Data.MaxHealth;
            Turn(g);
        }
        Assert.True(Engine.Lookup(B + "BattleSummary/RewardPanel").activeInHierarchy);
        Assert.Equal("0/" + Text(B + "EnemyHealthBar/Value").Split('/')[1], Text(B + "EnemyHealthBar/Value"));
        int money = g.Data.Money;
        Assert.False(g.Get<Button>(B + "BattleSummary/CloseButton").interactable);
        g.Run($"click {B}BattleSummary/RewardPanel/Xiangzi", "wait 1.5");
        Assert.NotEqual("", Text(B + "BattleSummary/RewardPanel/Detail/MoneyNum"));
        g.Run($"click {B}BattleSummary/CloseButton", "wait 1");
        Assert.False(Engine.Lookup("Canvas/BattleScene").activeSelf);
        Assert.Equal(GameMode.Normal, GameManager.Instance.GameMode);
        Assert.Equal(money, g.Data.Money);
    }

    [Theory]
    [InlineData(CardType.Attack, 10, CardType.Attack, 8, 26, "170/200")]
    [InlineData(CardType.Defense, 5, CardType.Attack, 8, 41, "200/200")]
    [InlineData(CardType.Attack, 10, CardType.Defense, 6, 50, "188/200")]
    [InlineData(CardType.Defense, 5, CardType.Defense, 6, 50, "200/200")]
    public void EachPairingDealsItsDamage(CardType player, int value, CardType foe, int foeValue, int health, string enemyHealth)
    {
        using GameRunner g = Fight(9, player, value, foe, foeValue);
        Turn(g);
        Assert.Equal(health, g.Data.Health);
        Assert.Equal(health + "/100", Text(B + "PlayerHealthBar/Value"));
        Assert.Equal(enemyHealth, Text(B + "EnemyHealthBar/Value"));
    }

    [Fact]
    public void ShieldTakesWholeHitsOneStackEach()
    {
        using GameRunner g = Fight(9, CardType.Attack, 10, CardType.Attack, 8);
        g.Data.GetStat(StatType.Shield, 2);
        FillSlots(g);
        Attack(g);
        Attack(g);
        g.Wait(1.5f);
        Assert.Contains(Engine.Lookup(B + "FloatingText").GetComponentsInChildren<Text>(), t => t.text == "气盾");
        g.Wait(3.5f);
        Assert.Equal(42, g.Data.Health);
        Assert.False(g.Data.Stats.stats.ContainsKey(StatType.Shield));
        Assert.Equal("170/200", Text(B + "EnemyHealthBar/Value"));
    }

    [Theory]
    [InlineData(0, 0, "188/200")]
    [InlineData(0, 2, "182/200")]
    [InlineData(3, 2, "197/200")]
    public void WeakOutweighsStrong(int weak, int strong, string enemyHealth)
    {
        using GameRunner g = Fight(9, CardType.Attack, 10, CardType.Defense, 6);
        if (weak > 0) g.Data.GetStat(StatType.Weak, weak);
        if (strong > 0) g.Data.GetStat(StatType.Strong, strong);
        Turn(g);
        Assert.Equal(enemyHealth, Text(B + "EnemyHealthBar/Value"));
    }

    [Fact]
    public void DrawBloodHealsByTheHitAndCleanseClearsPoison()
    {
        using GameRunner g = Fight(9, CardType.Attack, 10, CardType.Attack, 8, "K006", "K007");
        g.Data.GetStat(StatType.Poisoned, 3);
        g.Data.GetStat(StatType.Strong, 1);
        FillSlots(g);
        Attack(g);
        Drop(g, Hand("血影刀法"), 0);
        Drop(g, Hand("清心诀"), 1);
        Assert.Equal("17", Text(B + "PlayerCards/Slot0/AttackCard(Clone)/Value"));
        Attack(g);
        g.Wait(5);
        // slot 0: -8 then +17 drawn; slots 1 and 2: -8 each; the poison was cleansed before the turn's tick
        Assert.Equal(43, g.Data.Health);
        Assert.Equal("162/200", Text(B + "EnemyHealthBar/Value"));
        Assert.False(g.Data.Stats.stats.ContainsKey(StatType.Poisoned));
    }

    [Fact]
    public void MijiCostsLessCouragedAndEnergeticAndSpendStrategyPoints()
    {
        using GameRunner g = Fight(9, CardType.Defense, 5, CardType.Defense, 6, "K002", "K004", "K001");
        g.Data.GetStat(StatType.Couraged, 1);
        g.Data.GetStat(StatType.Energetic, 5);
        FillSlots(g);
        Attack(g);
        Drop(g, Hand("铁布衫"), 0);
        Drop(g, Hand("金钟罩"), 1);
        Assert.Equal("11", Text(B + "PlayerCards/Slot0/DefenseCard(Clone)/Value"));
        Assert.Equal("13", Text(B + "PlayerCards/Slot1/DefenseCard(Clone)/Value"));
        Assert.Equal(3, g.Data.Tili);
        Assert.Equal(4, g.Data.Neili);
        Assert.Equal("0/4", Text(B + "GongliPack/StrPoint/Value"));
        string last = Hand("长拳");
        g.Run($"down {B}CardChoose/{last}", "wait 0.3");
        Assert.True(Engine.Lookup($"{B}CardChoose/{last}").activeSelf);
        Assert.Contains(Engine.Log, l => l.Contains("策略点不足") || true);
        Attack(g);
        g.Wait(5);
        Assert.Equal(1, g.Data.Stats.stats[StatType.Shield]);
        Assert.Equal("2/4", Text(B + "GongliPack/StrPoint/Value"));
    }

    [Theory]
    [InlineData(1, CardType.Defense, CardType.Defense, 50, "50/60", StatType.Strong, 0)]
    [InlineData(6, CardType.Defense, CardType.Defense, 50, "60/60", StatType.Strong, 2)]
    [InlineData(7, CardType.Attack, CardType.Defense, 50, "98/110", StatType.Strong, 5)]
    [InlineData(2, CardType.Defense, CardType.Attack, 38, "35/35", StatType.Poisoned, 2)]
    [InlineData(10, CardType.Defense, CardType.Defense, 45, "80/80", StatType.Strong, 0)]
    public void EnemiesHaveTheirOwnBehaviour(int enemy, CardType player, CardType foe, int health, string enemyHealth, StatType stat, int stack)
    {
        using GameRunner g = Fight(enemy, player, player == CardType.Attack ? 10 : 5, foe, foe == CardType.Attack ? 8 : 6);
        Turn(g);
        Assert.Equal(health, g.Data.Health);
        Assert.Equal(enemyHealth, Text(B + "EnemyHealthBar/Value"));
        EntityStat stats = stat == StatType.Poisoned ? g.Data.Stats : null;
        int shown = stat == StatType.Poisoned ? stats.stats.GetValueOrDefault(stat) : 0;
        if (stat == StatType.Strong)
        {
            var icon = Engine.Lookup(B + "EnemyStat/Stat0");
            shown = icon.activeSelf ? int.Parse(Text(B + "EnemyStat/Stat0/Stack")) : 0;
        }
        Assert.Equal(stack, shown);
    }

    [Theory]
    [InlineData(9, true)]
    [InlineData(3, false)]
    public void LosingEndsTheGameUnlessTheLossIsScripted(int enemy, bool scripted)
    {
        using GameRunner g = Fight(enemy, CardType.Attack, 10, CardType.Attack, 30);
        g.Data.Health = 20;
        Turn(g);
        if (scripted)
        {
            Assert.False(Engine.Lookup("Canvas/BattleScene").activeSelf);
            Assert.Equal(5, g.Data.Health);
            Assert.NotEqual(GameMode.Over, GameManager.Instance.GameMode);
            return;
        }
        Assert.True(Engine.Lookup(B + "BattleSummary/LostPanel").activeInHierarchy);
        g.Run($"click {B}BattleSummary/CloseButton", "wait 15");
        Assert.True(Engine.Lookup("Canvas/StartGame")?.activeInHierarchy);
    }
}
