/*
 * Fills in the battle screen by adding UI components to objects found by path under BattleScene
 * and under a separate BattlePrefabs root. It then hands the resulting references to BattleSceneUI
 * and its holders and pools through Set. Templates under the prefabs root get their components
 * first and are then passed on: the monster to every loaded EnemyInfo, the card slot to
 * CardChooseInBattle, the three card kinds to CardPool and the bag item to the battle bag window.
 * Place, HealthBar and Summary each configure one piece and return what BattleSceneUI keeps.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class GameSetup
{
    /// <summary>
    /// The battle screen "BattleScene" under the canvas with its parts and inspector values: the
    /// enemies from Resources/Enemies, the three slots a side, the hand, the card pool and its
    /// prefabs (under the inactive root "BattlePrefabs"), the positions, health bars, stat icons,
    /// the strategy and energy values, the bag in battle and the summary. UIManager's battleSceneUI
    /// is pointed at it in BuildMain.
    /// </summary>
    static partial void BuildBattle(Transform canvas, Transform overlay)
    {
        // Root returns this object inactive and this method does not activate it, so the templates
        // under it stay inactive.
        Transform prefabs = Root("BattlePrefabs").transform;
        Transform battle = canvas.Find("BattleScene");
        BattleSceneUI ui = battle.gameObject.AddComponent<BattleSceneUI>();
        FullScreen(battle);

        Transform monster = prefabs.Find("Monster");
        monster.gameObject.AddComponent<Image>();
        monster.Find("Defense").gameObject.AddComponent<Text>().text = "防";
        monster.gameObject.AddComponent<EnemyControl>();
        EnemyPool pool = battle.Find("EnemyPool").gameObject.AddComponent<EnemyPool>();
        // LoadAll returns every EnemyInfo asset in Resources/Enemies; with none, the list, and so
        // the pool's enemiesInfo, is empty.
        List<EnemyInfo> enemies = new List<EnemyInfo>(Resources.LoadAll<EnemyInfo>("Enemies"));
        // The one monster template is written onto each loaded asset, so all enemies share it.
        enemies.ForEach(e => e.monsterPrefab = monster.gameObject);
        Set(pool, "enemiesInfo", enemies);
        Set(ui, "enemyPool", pool);
        Set(ui, "information_UI", battle.Find("EnemyInfo").gameObject.AddComponent<EnemyInformation_UI>());
        // The enemy image and the character mirror each other at x = 300 and x = -300, both at y =
        // 100.
        battle.Find("EnemyImage").localPosition = new Vector3(300, 100);

        Transform character = battle.Find("Character");
        character.localPosition = new Vector3(-300, 100);
        character.gameObject.AddComponent<Image>();
        character.Find("Defense").gameObject.AddComponent<Text>().text = "防";
        Set(ui, "characterControl", character.gameObject.AddComponent<CharacterControl>());
        // In both arrays index 0 is the player and index 1 the enemy, and Place gives every point
        // y = 100; for example, the enemy's start point is (300, 100) and its battle point is
        // (120, 100).
        Set(ui, "EntityStartTrans", new[] { Place(battle, "StartPos/Player", -300), Place(battle, "StartPos/Enemy", 300) });
        Set(ui, "EntityBattleTrans", new[] { Place(battle, "BattlePos/Player", -120), Place(battle, "BattlePos/Enemy", 120) });

        // The same helper builds both bars; only the child name and the isPlayer flag differ.
        Set(ui, "playerHealthBar", HealthBar(battle, "PlayerHealthBar", true));
        Set(ui, "enemyHealthBar", HealthBar(battle, "EnemyHealthBar", false));
        Set(ui, "playerStat", StatIcons(battle.Find("PlayerStat"), true));
        Set(ui, "enemyStat", StatIcons(battle.Find("EnemyStat"), false));

        // Slot0 to Slot2 on each side get an Image; enemy slots are stored as plain transforms,
        // while player slots are stored as their EventTriggerScriptable components.
        EnemyCardHolderInBattle enemyHolder = battle.Find("EnemyCards").gameObject.AddComponent<EnemyCardHolderInBattle>();
        Transform[] enemySlots = new Transform[3];
        PlayerCardHolderInBattle playerHolder = battle.Find("PlayerCards").gameObject.AddComponent<PlayerCardHolderInBattle>();
        EventTriggerScriptable[] playerSlots = new EventTriggerScriptable[3];
        for (int i = 0; i < 3; i++)
        {
            enemySlots[i] = battle.Find("EnemyCards/Slot" + i);
            enemySlots[i].gameObject.AddComponent<Image>();
            playerSlots[i] = battle.Find("PlayerCards/Slot" + i).gameObject.AddComponent<EventTriggerScriptable>();
            playerSlots[i].gameObject.AddComponent<Image>();
        }
        Set(enemyHolder, "slots", enemySlots);
        Set(playerHolder, "slots", playerSlots);
        // The player holder keeps a reference to the enemy holder, so the enemy holder has to
        // exist before this line.
        Set(playerHolder, "enemyCardHolder", enemyHolder);
        // LabelledButton returns the transform, and GetComponent picks up the Button it has just
        // added.
        Set(playerHolder, "attackButton", LabelledButton(playerHolder.transform, "AttackButton", "出招").GetComponent<Button>());
        Set(playerHolder, "hintText", battle.Find("PlayerCards/Hint").gameObject.AddComponent<Text>());
        Set(ui, "enemyCardHolder", enemyHolder);
        Set(ui, "playerCardHolder", playerHolder);

        // The card slot template gets its Image and trigger before CardChooseInBattle receives it.
        Transform slot = prefabs.Find("CardSlot");
        slot.gameObject.AddComponent<Image>();
        slot.gameObject.AddComponent<EventTriggerScriptable>();
        CardChooseInBattle choose = battle.Find("CardChoose").gameObject.AddComponent<CardChooseInBattle>();
        // CardStartPos is placed at x = 600, to the right of the battle positions.
        battle.Find("CardChoose/CardStartPos").localPosition = new Vector3(600, 0);
        Set(choose, "cardSlotPrefab", slot.gameObject);
        Set(ui, "cardChoose", choose);

        CardPool cards = battle.Find("CardPool").gameObject.AddComponent<CardPool>();
        // Card adds the Image, type letter and value text to the template under this root and
        // returns its SingleBaseCard; the same-named templates under PlacePrefabs are separate
        // objects.
        cards.attackCardPrefab = Card(prefabs, "AttackCard", "攻").gameObject;
        cards.defenseCardPrefab = Card(prefabs, "DefenseCard", "防").gameObject;
        Transform miji = prefabs.Find("MijiCard");
        SingleMijiCard mijiCard = miji.gameObject.AddComponent<SingleMijiCard>();
        Set(mijiCard, "cardImage", miji.gameObject.AddComponent<Image>());
        // Each field name is capitalised to find its child, e.g. "des" becomes "Des", and the new
        // Text goes into the private field of the same name.
        foreach (string field in new[] { "title", "des", "cost", "power" })
        {
            Set(mijiCard, field, miji.Find(field.Substring(0, 1).ToUpper() + field.Substring(1)).gameObject.AddComponent<Text>());
        }
        // Point0 to Point2 become the card's three point markers, each with an Image.
        GameObject[] points = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            points[i] = miji.Find("Points/Point" + i).gameObject;
            points[i].AddComponent<Image>();
        }
        Set(mijiCard, "points", points);
        cards.mijiCardPrefab = miji.gameObject;
        Set(ui, "cardPool", cards);

        // Each entry has the form "child:label", so "Neili:内力" splits into the child
        // GongliPack/Neili and the Label text 内力.
        foreach (string value in new[] { "Tili:体力", "Neili:内力", "StrPoint:策略点" })
        {
            string[] parts = value.Split(':');
            battle.Find("GongliPack/" + parts[0] + "/Label").gameObject.AddComponent<Text>().text = parts[1];
        }
        LabelledButton(battle, "GongliPack/QuestionMark", "?");
        // Des holds fixed help text that is set once, here.
        battle.Find("GongliPack/Des").gameObject.AddComponent<Text>().text =
            "每回合得2点策略点，最多4点；施展一本秘籍或使用一件物品花1点。攻对攻各自受伤，攻对防减去防御值，防对防无事。";

        Transform bag = battle.Find("InventoryPack");
        bag.gameObject.AddComponent<InventoryPackInBattle>();
        LabelledButton(bag, "InventoryButton", "背包");
        Transform bagWindow = bag.Find("InBattleInventoryWindow");
        LabelledButton(bagWindow, "Close", "关闭");
        // The battle bag uses this root's BagItem, wired by Labels with Name and Number texts, as
        // its item template.
        bagWindow.gameObject.AddComponent<InventoryWindowInBattle>().itemPrefab = Labels(prefabs, "BagItem", "Name", "Number").gameObject;

        Set(ui, "floatingTextPool", battle.Find("FloatingText").gameObject.AddComponent<FloatingTextPool>());
        Set(ui, "battleSummary", Summary(battle));
        Set(ui, "onMouseUI_Battle", battle.Find("OnMouseUI").gameObject.AddComponent<OnMouseUI_Battle>());
    }

    /// <summary>
    /// Only x varies; y is fixed at 100 for every start and battle point, and the transform is
    /// returned so the caller can place it in its array.
    /// </summary>
    static Transform Place(Transform battle, string path, float x)
    {
        Transform place = battle.Find(path);
        place.localPosition = new Vector3(x, 100);
        return place;
    }

    static HealthBarInBattle HealthBar(Transform battle, string name, bool isPlayer)
    {
        Transform bar = battle.Find(name);
        bar.localPosition = new Vector3(0, -20);
        // A bar is made of two fill images, HealthReadyToFill and HealthFill, plus a Value text;
        // none of these is stored here.
        foreach (string part in new[] { "HealthReadyToFill", "HealthFill" })
        {
            bar.Find(part).gameObject.AddComponent<Image>();
        }
        bar.Find("Value").gameObject.AddComponent<Text>();
        HealthBarInBattle health = bar.gameObject.AddComponent<HealthBarInBattle>();
        // isPlayer is set by reflection, which reaches a private serialized field as well.
        Set(health, "isPlayer", isPlayer);
        return health;
    }

    /// <summary>The end panel: lost or won, the chest, the money, the close button.</summary>
    static BattleSummary Summary(Transform battle)
    {
        Transform panel = battle.Find("BattleSummary");
        BattleSummary summary = panel.gameObject.AddComponent<BattleSummary>();
        // FullScreen adds the Image behind the panel and stretches the panel over its parent.
        FullScreen(panel);
        Set(summary, "closeButton", LabelledButton(panel, "CloseButton", "离开").GetComponent<Button>());
        panel.Find("LostPanel/Text").gameObject.AddComponent<Text>().text = "战斗失败";
        Set(summary, "lostPanel", panel.Find("LostPanel").gameObject);
        Transform reward = panel.Find("RewardPanel");
        reward.Find("Text").gameObject.AddComponent<Text>().text = "战斗胜利，打开宝箱";
        Set(summary, "rewardPanel", reward.gameObject);
        // The chest button is taken from Xiangzi under the reward panel.
        Set(summary, "xiangzi", LabelledButton(reward, "Xiangzi", "宝箱").GetComponent<Button>());
        Set(summary, "rewardDetailImage", reward.Find("Detail").gameObject.AddComponent<Image>());
        Set(summary, "moneyImage", reward.Find("Detail/Money").gameObject.AddComponent<Image>());
        Set(summary, "rewardMoneyNum", reward.Find("Detail/MoneyNum").gameObject.AddComponent<Text>());
        // BoxStat gets two sprites, named box0 and box1.
        Set(summary, "BoxStat", Sprites("box", 2));
        return summary;
    }
}
