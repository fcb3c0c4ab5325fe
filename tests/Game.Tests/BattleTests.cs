/*
 * Drives whole battles through the game runner with scripted clicks, drags and waits, then reads
 * the outcome from the UI text and the player's data. Fight builds a battle in which both decks
 * hold a single card kind, so each of the three slots pairs the same way and every expected number
 * is a multiple of one slot's result. FillSlots drops hand cards into slots 0 to 2, and Turn then
 * presses Attack twice: the first press ends card placement and opens the miji pace, and the
 * second starts the fight. The player starts at 50 of 100 health.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The battle: dealing, dragging into the slots, miji cards, the fight's rules, each
/// enemy's own behaviour, winning and losing.
/// </summary>
public class BattleTests
{
    /// <summary>
    /// Path prefix of the battle screen; every lookup in these tests is built on it.
    /// </summary>
    const string B = "Canvas/BattleScene/";

    /// <summary>
    /// Starts a new game and skips its opening plot, so the hub is in normal mode before any battle
    /// is called.
    /// </summary>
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
        // Replaces the whole deck, so every card dealt to the player is this one kind and value.
        g.Data.BaseCards = new List<BaseCard> { new BaseCard { cardType = player, value = playerValue } };
        // Miji are learned before the battle starts, so they can be found in the hand during the
        // miji pace.
        foreach (string id in miji)
        {
            g.Data.LearnMiji(id);
        }
        // The enemy list is a private instance field of EnemyPool, so it is read by reflection.
        // The entry is changed in place, and this must happen before StartBattle deals from it.
        // First throws if no enemy has the id.
        var infos = (List<EnemyInfo>)typeof(EnemyPool).GetField("enemiesInfo", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .GetValue(g.Get<EnemyPool>(B + "EnemyPool"));
        infos.First(e => e.id == enemy).baseCards = new List<BaseCard> { new BaseCard { cardType = foe, value = foeValue } };
        // The two seconds let the deal finish before any card is dragged.
        g.Run("call BattleSceneUI.StartBattle " + enemy, "wait 2");
        return g;
    }

    /// <summary>The hand slot holding a card that shows the text (any card when null).</summary>
    static string Hand(string text = null) => Engine.Lookup(B + "CardChoose").transform.Cast<Transform>()
        .First(t => t.gameObject.activeSelf && t.name != "CardStartPos" && (text == null || t.GetComponentsInChildren<Text>().Any(x => x.text == text))).name;

    /// <summary>Drags a hand card onto a slot: pressed in the hand, released over the slot.</summary>
    static void Drop(GameRunner g, string hand, int slot) =>
        g.Run($"down {B}CardChoose/{hand}", $"enter {B}PlayerCards/Slot{slot}", "up", "wait 0.3", $"exit {B}PlayerCards/Slot{slot}");

    /// <summary>
    /// Each drop presses a hand card, enters the slot, releases over it, waits 0.3 s and then moves
    /// the pointer out of the slot.
    /// </summary>
    static void FillSlots(GameRunner g)
    {
        for (int i = 0; i < 3; i++)
        {
            // Takes whichever hand slot Hand() finds first and puts it into slots 0, 1 and 2 in
            // turn.
            Drop(g, Hand(), i);
        }
    }

    /// <summary>
    /// Counts only active hand slots that still hold a child, so a card moved to a slot no longer
    /// counts: five after the deal, two after three drops.
    /// </summary>
    static int HandCount() => Engine.Lookup(B + "CardChoose").transform.Cast<Transform>().Count(t => t.gameObject.activeSelf && t.childCount > 0);

    static string Text(string path) => Engine.Lookup(path).GetComponent<Text>().text;

    static void Attack(GameRunner g) => g.Run($"click {B}PlayerCards/AttackButton", "wait 1");

    /// <summary>Fills the slots, passes the miji pace and lets the fight and the turn over run.</summary>
    static void Turn(GameRunner g)
    {
        FillSlots(g);
        // First press: placement ends and the miji pace opens.
        Attack(g);
        // Second press: the fight starts with no miji played.
        Attack(g);
        // Five seconds cover the three slot clashes and the turn over, including any turn-end
        // effects.
        g.Wait(5);
    }

    [Fact]
    public void BattleFromTheBackMountainIsWonAndLooted()
    {
        using GameRunner g = NewGame();
        // A learned miji and one medicine give the miji pace and the in-battle inventory something
        // to use.
        g.Data.LearnMiji("K001");
        g.Data.GetItem("M001", 1);
        g.Run("click Canvas/BaseScene/SleepButton", "wait 8");
        g.FinishDialogue();
        g.Run("click Canvas/BaseScene/MountButton", "wait 1");
        // An exploration does not always lead to a battle, so it is tried up to five times and
        // stops as soon as the battle screen shows.
        for (int i = 0; i < 5 && !Engine.Lookup("Canvas/BattleScene").activeSelf; i++)
        {
            g.Run("click Canvas/BackMountWindow/ExploreButton", "wait 3");
        }
        Assert.True(Engine.Lookup("Canvas/BattleScene").activeSelf);
        Assert.Equal(GameMode.Battle, GameManager.Instance.GameMode);
        int money = g.Data.Money;
        g.Wait(1);
        Assert.Equal(5, HandCount());

        FillSlots(g);
        Assert.Equal(2, HandCount());
        // Clicking a filled slot sends its card back to the hand: the slot empties and the hand
        // grows from two to three.
        SingleBaseCard taken = Engine.Lookup(B + "PlayerCards/Slot1").GetComponentInChildren<SingleBaseCard>();
        g.Run($"click {B}PlayerCards/Slot1", "wait 0.3");
        Assert.Equal(0, Engine.Lookup(B + "PlayerCards/Slot1").transform.childCount);
        Assert.Equal(3, HandCount());
        // The taken card now sits in a hand slot, so dropping from that slot's name must put the
        // very same card object back into slot 1.
        Drop(g, taken.transform.parent.name, 1);
        Assert.Equal(taken, Engine.Lookup(B + "PlayerCards/Slot1").GetComponentInChildren<SingleBaseCard>());

        Attack(g);
        Assert.Equal(BattlePace.Miji, BattleSceneUI.currentPace);
        SingleBaseCard first = Engine.Lookup(B + "PlayerCards/Slot0").GetComponentInChildren<SingleBaseCard>();
        int before = first.Value, tili = g.Data.Tili;
        // The named miji adds 5 to an Attack card and leaves a Defense card's value unchanged, so
        // the expected value depends on the dealt card's kind.
        Drop(g, Hand("长拳"), 0);
        Assert.Equal(first.CardType == CardType.Attack ? before + 5 : before, first.Value);
        // After one miji the strategy points read 1 of 4, and one point of tili is spent.
        Assert.Equal("1/4", Text(B + "GongliPack/StrPoint/Value"));
        Assert.Equal(tili - 1 + "/" + g.Data.MaxTili, Text(B + "GongliPack/Tili/Value"));
        Attack(g);
        g.Wait(5);
        // After the fight the bar text must match the data, and the enemy bar must show some lost
        // health.
        Assert.Equal(g.Data.Health + "/" + g.Data.MaxHealth, Text(B + "PlayerHealthBar/Value"));
        Assert.NotEqual(Text(B + "EnemyHealthBar/Value").Split('/')[1], Text(B + "EnemyHealthBar/Value").Split('/')[0]);

        int medicine = g.Data.OwnedItems["M001"];
        // The medicine is used through the inventory window and then the tooltip's confirm button.
        // GetValueOrDefault also covers the case where the key is gone once the count reaches
        // zero.
        g.Run($"click {B}InventoryPack/InventoryButton", "wait 0.5", $"click {B}InventoryPack/InBattleInventoryWindow/ItemPack/M001",
            "click Canvas_Overlay/ToolTipModule/Panel/ConfirmButton", "wait 0.5");
        Assert.Equal(medicine - 1, g.Data.OwnedItems.GetValueOrDefault("M001"));
        // Using the item in battle raises the strategy points from 1 to 2.
        Assert.Equal("2/4", Text(B + "GongliPack/StrPoint/Value"));
        g.Run($"click {B}InventoryPack/InventoryButton");

        // At most twelve turns, stopping early once the summary shows.
        for (int turn = 0; turn < 12 && !Engine.Lookup(B + "BattleSummary").activeSelf; turn++)
        {
            // With health refilled before each turn, only the enemy can fall.
            g.Data.Health = g.Data.MaxHealth; // kept alive: this test is about the flow, not the dice
            Turn(g);
        }
        Assert.True(Engine.Lookup(B + "BattleSummary/RewardPanel").activeInHierarchy);
        Assert.Equal("0/" + Text(B + "EnemyHealthBar/Value").Split('/')[1], Text(B + "EnemyHealthBar/Value"));
        // The close button stays disabled until the chest is opened.
        Assert.False(g.Get<Button>(B + "BattleSummary/CloseButton").interactable);
        g.Run($"click {B}BattleSummary/RewardPanel/Xiangzi", "wait 1.5");
        Assert.True(g.Data.Money > money);
        // The detail text shows exactly the money gained since the battle began.
        Assert.Equal((g.Data.Money - money).ToString(), Text(B + "BattleSummary/RewardPanel/Detail/MoneyNum"));
        g.Run($"click {B}BattleSummary/CloseButton", "wait 1");
        Assert.False(Engine.Lookup("Canvas/BattleScene").activeSelf);
        Assert.Equal(GameMode.Normal, GameManager.Instance.GameMode);
    }

    /// <summary>
    /// Enemy 9 has 200 health and each case is three identical clashes. Attack 10 against Attack 8:
    /// 50 - 3×8 = 26 and 200 - 3×10 = 170. Defense 5 against Attack 8: 3 gets through per slot, 50
    /// - 9 = 41. Attack 10 against Defense 6: 4 per slot, 200 - 12 = 188. Defense against Defense
    /// deals nothing.
    /// </summary>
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
        // Two Shield stacks each absorb one whole 8-point hit, so only one of the three enemy hits
        // lands: 50 - 8 = 42, and the stat is then gone. The player's 30 still reaches the enemy.
        g.Data.GetStat(StatType.Shield, 2);
        FillSlots(g);
        Attack(g);
        g.Run($"click {B}PlayerCards/AttackButton");
        // Checked with no wait, as soon as the fight starts.
        Assert.Contains(Engine.Lookup(B + "FloatingText").GetComponentsInChildren<Text>(), t => t.text == "气盾");
        g.Wait(5);
        Assert.Equal(42, g.Data.Health);
        Assert.False(g.Data.Stats.stats.ContainsKey(StatType.Shield));
        Assert.Equal("170/200", Text(B + "EnemyHealthBar/Value"));
    }

    /// <summary>
    /// Against Defense 6 with Strong 2 alone, each slot deals 10 + 2 - 6 = 6, which is 18 in all.
    /// With Weak 3 the Strong is ignored and each slot deals 10 - 3 - 6 = 1, which is 3 in all.
    /// </summary>
    [Theory]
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

    [Theory]
    [InlineData(CardType.Attack, 8, "57/100", 41, "164/200")]
    [InlineData(CardType.Defense, 6, "59/100", 59, "182/200")]
    public void DrawBloodHealsByTheHitAndCleanseClearsOnlyNegativeStats(CardType foe, int foeValue, string bar, int health, string enemyBar)
    {
        // Weak 1 outweighs Strong 2 until Cleanse in slot 1 takes Weak and Poisoned and leaves
        // Strong: slot 0 hits 16 - 1 and draws it back (the bar right after it), slot 1 hits
        // 10 - 1, slot 2 hits 10 + 2; each less the foe's defence, or each taking its attack.
        using GameRunner g = Fight(9, CardType.Attack, 10, foe, foeValue, "K006", "K007");
        g.Data.GetStat(StatType.Poisoned, 3);
        g.Data.GetStat(StatType.Weak, 1);
        g.Data.GetStat(StatType.Strong, 2);
        FillSlots(g);
        Attack(g);
        Drop(g, Hand("血影刀法"), 0);
        Drop(g, Hand("清心诀"), 1);
        g.Run($"click {B}PlayerCards/AttackButton", "wait 0.5");
        // Half a second in, only slot 0 has resolved. Against Attack 8: 50 + 15 drawn - 8 taken =
        // 57. Against Defense 6: only 9 gets through, so 9 is drawn back, 59.
        Assert.Equal(bar, Text(B + "PlayerHealthBar/Value"));
        g.Wait(5);
        // Slot 1 clears Poisoned before any tick, so the only further loss is two more hits of 8:
        // 57 - 16 = 41. The enemy loses 15 + 9 + 12 = 36, or against Defense 6 it loses 9 + 3 + 6
        // = 18.
        Assert.Equal(health, g.Data.Health);
        Assert.Equal(enemyBar, Text(B + "EnemyHealthBar/Value"));
        Assert.False(g.Data.Stats.stats.ContainsKey(StatType.Poisoned));
        Assert.False(g.Data.Stats.stats.ContainsKey(StatType.Weak));
        Assert.True(g.Data.Stats.stats.ContainsKey(StatType.Strong));
    }

    [Fact]
    public void AWeakenedAttackDealsNothingAndDrawsNoBlood_AnEnemyCardsDebuffGoesToThePlayer()
    {
        // Weak 20 takes 10 + 6 below nothing; the enemy's 8 lands in each slot all the same.
        using GameRunner g = Fight(9, CardType.Attack, 10, CardType.Attack, 8, "K006");
        g.Data.GetStat(StatType.Weak, 20);
        FillSlots(g);
        Attack(g);
        Drop(g, Hand("血影刀法"), 0);
        // Two Poisoned stacks are added straight onto the enemy's second slot card before the
        // fight. They must land on the player and not on the enemy.
        g.Get<EnemyCardHolderInBattle>(B + "EnemyCards").FilledCards[1].enemyDebuff.Add(new StatAndStack { stat = (int)StatType.Poisoned, stack = 2 });
        g.Run($"click {B}PlayerCards/AttackButton", "wait 3");
        // 3×8 = 24 taken, 50 - 24 = 26. Nothing is drawn back because the hit is 0.
        Assert.Equal(26, g.Data.Health);
        Assert.Equal("200/200", Text(B + "EnemyHealthBar/Value"));
        Assert.Equal(2, g.Data.Stats.stats[StatType.Poisoned]);
        Assert.False(Engine.Lookup(B + "EnemyStat/Stat0").activeSelf);
    }

    [Fact]
    public void AHealthBarEventCallsBackWhenItsAnimationEnds()
    {
        using GameRunner g = Fight(9, CardType.Defense, 5, CardType.Defense, 6);
        int ended = 0;
        // Sent straight through the event manager with a counting callback. After 2.1 s the bar's
        // animation has ended, the callback has run exactly once and the bar shows the sent value.
        EventManager.Instance.OnSendEvent(EventCode.ChangeHealthBar, new HealthBarChangeArgs { isPlayer = true, currentHealth = 40, maxHealth = 100, finishAnimAct = () => ended++ });
        g.Wait(2.1f);
        Assert.Equal(1, ended);
        Assert.Equal("40/100", Text(B + "PlayerHealthBar/Value"));
    }

    [Fact]
    public void AnEnemyDeadOfPoisonAtTheTurnStartIsAWin()
    {
        using GameRunner g = Fight(3, CardType.Defense, 5, CardType.Defense, 6);
        // Enemy 3 gets 500 Poisoned stacks, so the tick at the next turn's start kills it. The win
        // must show with no exception and no cards left in the hand.
        EventCode.EnemyGettingStat(StatType.Poisoned, 500);
        Turn(g);
        Assert.True(Engine.Lookup(B + "BattleSummary/RewardPanel").activeInHierarchy);
        Assert.False(g.LogHas("Exception"));
        Assert.Equal(0, HandCount());
    }

    [Fact]
    public void MijiCostsLessCouragedAndEnergeticAndSpendStrategyPoints()
    {
        using GameRunner g = Fight(9, CardType.Defense, 5, CardType.Defense, 6, "K002", "K004", "K001");
        // With Couraged 1 and Energetic 5, the two defensive miji turn the 5-point cards into 11
        // and 13 and leave 3 tili and 4 neili.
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
        // Two miji bring the strategy points to 0, so pressing a third miji is refused: its card
        // stays in the hand and a warning appears.
        Assert.Equal("0/4", Text(B + "GongliPack/StrPoint/Value"));
        string last = Hand("长拳");
        g.Run($"down {B}CardChoose/{last}", "wait 0.3");
        Assert.True(Engine.Lookup($"{B}CardChoose/{last}").activeSelf);
        Assert.Contains("策略点不足", g.Get<WarningMsgManager>("Canvas_Overlay/WarningMsg").ShowBox.text);
        Attack(g);
        g.Wait(5);
        // After the turn over, the points read 2 of 4 again.
        Assert.Equal("2/4", Text(B + "GongliPack/StrPoint/Value"));
    }

    /// <summary>
    /// The player starts at 50. Enemy 1 ends at 60 - 10 = 50. Enemy 7 takes 3 hits of 10 - 6 = 4,
    /// so 110 - 12 = 98, and its 6 Strong shows 5 after the tick. Enemy 2 lets 3×3 = 9 through,
    /// giving 41, and the tick takes 3 more, giving 38 with 2 stacks left. Enemy 10 leaves 50 - 5 =
    /// 45.
    /// </summary>
    [Theory]
    [InlineData(1, CardType.Defense, CardType.Defense, 50, "50/60", "EnemyStat", 0)]
    [InlineData(6, CardType.Defense, CardType.Defense, 50, "60/60", "EnemyStat", 2)]
    [InlineData(7, CardType.Attack, CardType.Defense, 50, "98/110", "EnemyStat", 5)]
    [InlineData(2, CardType.Defense, CardType.Attack, 38, "35/35", "PlayerStat", 2)]
    [InlineData(10, CardType.Defense, CardType.Defense, 45, "80/80", "EnemyStat", 0)]
    public void EnemiesHaveTheirOwnBehaviour(int enemy, CardType player, CardType foe, int health, string enemyHealth, string icons, int stack)
    {
        // 1 bleeds 10 a turn; 6 gains 2 Strong a turn; 7 gains 2 Strong a hit taken (6, less the
        // turn's tick); 2's hits poison (3 stacks, 3 damage and one stack off at the tick); 10
        // deals 5 more at the turn's end
        using GameRunner g = Fight(enemy, player, player == CardType.Attack ? 10 : 5, foe, foe == CardType.Attack ? 8 : 6);
        Turn(g);
        Assert.Equal(health, g.Data.Health);
        Assert.Equal(enemyHealth, Text(B + "EnemyHealthBar/Value"));
        // Reads the stack on the first icon of the named side; a hidden icon counts as 0.
        Assert.Equal(stack, Engine.Lookup(B + icons + "/Stat0").activeSelf ? int.Parse(Text(B + icons + "/Stat0/Stack")) : 0);
    }

    [Theory]
    [InlineData(9, true)]
    [InlineData(3, false)]
    public void LosingEndsTheGameUnlessTheLossIsScripted(int enemy, bool scripted)
    {
        using GameRunner g = Fight(enemy, CardType.Attack, 10, CardType.Attack, 30);
        // Three hits of 30 against 20 health make the loss certain.
        g.Data.Health = 20;
        Turn(g);
        if (scripted)
        {
            // Enemy 9's loss is scripted: the battle screen closes, the player is left with 5
            // health and the game is not over.
            Assert.False(Engine.Lookup("Canvas/BattleScene").activeSelf);
            Assert.Equal(5, g.Data.Health);
            Assert.NotEqual(GameMode.Over, GameManager.Instance.GameMode);
            return;
        }
        // For enemy 3 the lost panel shows, and fifteen seconds after closing it the start menu is
        // up.
        Assert.True(Engine.Lookup(B + "BattleSummary/LostPanel").activeInHierarchy);
        g.Run($"click {B}BattleSummary/CloseButton", "wait 15");
        Assert.True(Engine.Lookup("Canvas/StartGame")?.activeInHierarchy);
    }
}
