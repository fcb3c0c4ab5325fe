/*
 * Runs a turn-based card battle. Init wires up the child panels and the event handlers once and
 * hides the screen. StartBattle then spawns an enemy, resets the bars and the strength points, and
 * enters the first phase. NextPace steps a five-phase cycle kept in the static currentPace. The
 * fight phase runs the CalculateDmg coroutine, which resolves three card slots pairwise through
 * DealtDmg and the two static damage hooks. The isActive flag, cleared by EndBattle, stops that
 * coroutine and the turn start once the battle is over, and Close hides the screen, destroys the
 * enemy instance and broadcasts refresh events.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// 管理主要战斗界面的脚本
// this script manages the main battle UI
// 这个script并没有管理所有battle有关的UI, 将上场角色的health bar管理交给了HealthBar_InBattle.cs
public class BattleSceneUI : MonoBase
{
    [SerializeField] EnemyPool enemyPool;

    /// <summary>
    /// Static, like currentPace below; StartBattle sets it back to Normal at each battle start, and
    /// nothing else in this class changes it.
    /// </summary>
    public static OperMode operMode;
    /// <summary>
    /// Data object of the current enemy, holding its stats and info; EndBattle sets it to null, so
    /// it is only valid between StartBattle and EndBattle.
    /// </summary>
    Enemy activatedEnemy;
    /// <summary>
    /// Phase of the turn cycle that NextPace reads and advances; being static, it is shared and
    /// readable from other classes.
    /// </summary>
    public static BattlePace currentPace;

    [SerializeField] EnemyCardHolderInBattle enemyCardHolder;
    [SerializeField] PlayerCardHolderInBattle playerCardHolder;
    [SerializeField] CardChooseInBattle cardChoose;

    [SerializeField] HealthBarInBattle playerHealthBar;
    [SerializeField] HealthBarInBattle enemyHealthBar;

    [SerializeField] StatUI playerStat;
    [SerializeField] StatUI enemyStat;

    [SerializeField] CardPool cardPool;

    [SerializeField] EnemyInformation_UI information_UI;

    [SerializeField] OnMouseUI_Battle onMouseUI_Battle;
    /// <summary>
    /// Child named EnemyImage under which each battle's monster prefab is instantiated.
    /// </summary>
    Transform enemyParentPoint;

    [SerializeField] BattleSummary battleSummary;

    [SerializeField] CharacterControl characterControl;
    /// <summary>
    /// Scene instance of the monster prefab, created in StartBattle and destroyed in Close.
    /// </summary>
    EnemyControl enemy;

    /// <summary>
    /// Index 0 is the player side and index 1 the enemy side; the start positions are where
    /// everything returns at turn over, and the battle positions are where it moves for the fight
    /// phase.
    /// </summary>
    [SerializeField] Transform[] EntityStartTrans;
    [SerializeField] Transform[] EntityBattleTrans;

    [SerializeField] FloatingTextPool floatingTextPool;

    InventoryPackInBattle inventoryPackInBattle;

    GameData gameData;

    /// <summary>
    /// Passed to the inventory, the chooser, both card holders and the mouse panel through their
    /// Init calls; this class writes its strPoint.
    /// </summary>
    public SharedInfoInBattle sharedInfoInBattle = new SharedInfoInBattle();



    /// <summary>
    /// Runs once: child panels first, then the five event registrations handled in Execute, then
    /// the screen is hidden until StartBattle shows it. The lookups after SetActive(false) still
    /// run, and Transform.Find also finds inactive children.
    /// </summary>
    public override void Init()
    {
        base.Init();
        inventoryPackInBattle = GetComponentInChildren<InventoryPackInBattle>();
        inventoryPackInBattle.Init(sharedInfoInBattle);

        enemyPool.Init();
        cardChoose.Init(sharedInfoInBattle);

        enemyCardHolder.Init(sharedInfoInBattle);
        playerCardHolder.Init(sharedInfoInBattle);

        playerHealthBar.Init();
        enemyHealthBar.Init();

        playerStat.Init();
        enemyStat.Init();

        onMouseUI_Battle.Init(sharedInfoInBattle);

        characterControl.Init();

        // The summary receives Close as its callback; EndBattle's summary path does not call Close
        // itself, unlike the scripted-loss path.
        battleSummary.Init(Close);
        floatingTextPool.Init();

        enemyParentPoint = transform.Find("EnemyImage");

        RegisterEvent(EventCode.NextBattlePace);
        RegisterEvent(EventCode.StartBattle);
        RegisterEvent(EventCode.UseNeliInBattle);
        RegisterEvent(EventCode.UseTiliInBattle);
        RegisterEvent(EventCode.ChangeStrPointInBattle);

        gameObject.SetActive(false);



        gameData = GameManager.Instance.GameData;

        // Static entry to EndBattle for other classes; OnDestroy clears it again.
        EndBattleAct = EndBattle;

        TiliValue = transform.Find("GongliPack/Tili/Value").GetComponent<Text>();
        NeiliValue = transform.Find("GongliPack/Neili/Value").GetComponent<Text>();
        strPointValue = transform.Find("GongliPack/StrPoint/Value").GetComponent<Text>();
        questionMark = transform.Find("GongliPack/QuestionMark").GetComponent<Button>();
        questionMark.onClick.AddListener(() => { OnClickQuestionMark(); });

        battleDesTransform = transform.Find("GongliPack/Des");
    }

    /// <summary>
    /// Toggles the battle description panel; StartBattle hides it again at each battle start.
    /// </summary>
    void OnClickQuestionMark()
    {
        battleDesTransform.gameObject.SetActive(!battleDesTransform.gameObject.activeSelf);
        Sound.Instance.PlayEffect("点击物品");
    }

    /// <summary>
    /// Clears the static EndBattleAct so it no longer refers to this destroyed object, then runs
    /// the base cleanup.
    /// </summary>
    protected override void OnDestroy()
    {
        EndBattleAct = null;
        base.OnDestroy();
    }



    /// <summary>
    /// Resets all per-battle state and enters the first phase. PlayerDealCardDmgAct is cleared
    /// first, and CalculateDmg invokes it without a null check, so a handler must be assigned to it
    /// before the fight phase is reached.
    /// </summary>
    public void StartBattle(int id)
    {

        PlayerDealCardDmgAct = null;

        GameManager.Instance.ChangeGameMode(GameMode.Battle);
        battleSummary.gameObject.SetActive(false);
        gameObject.SetActive(true);

        activatedEnemy = enemyPool.EnemySpawn(id);
        // The enemy's death ends the battle as a win.
        activatedEnemy.OnDieAct = () => { EndBattle(true); };
        playerCardHolder.SetAttackButotn(true);

        playerHealthBar.InitPanel(gameData.MaxHealth, gameData.Health);
        playerHealthBar.transform.localPosition = new Vector2(0, playerHealthBar.transform.localPosition.y); // 先把条移到出战位置上


        enemyHealthBar.transform.localPosition = new Vector2(0, enemyHealthBar.transform.localPosition.y);
        enemyHealthBar.InitPanel(activatedEnemy.currentHealth);

        UpdateStat();

        Sound.Instance.PlayBgMusic("战斗");

        characterControl.transform.localPosition = new Vector2(0, characterControl.transform.localPosition.y);


        information_UI.ShowInfo(activatedEnemy.enemyInfo);

        enemy = Instantiate(activatedEnemy.enemyInfo.monsterPrefab, enemyParentPoint).GetComponent<EnemyControl>();
        enemy.Init();

        // Resets the tint of the new instance's Image to white.
        enemy.GetComponent<Image>().color = Color.white;

        // Starting at StartTurn makes the NextPace call below go straight to BaseCard, so
        // StartTurnPace and its stat tick are skipped on the first turn.
        currentPace = BattlePace.StartTurn;
        operMode = OperMode.Normal;

        // Set before NextPace; EndBattle clears it, and CalculateDmg and StartTurnPace check it.
        isActive = true;

        // Zeroed first, so the battle opens with exactly StrRecover points, capped by maxStrPoint;
        // ChangeStrPoint also redraws the text.
        sharedInfoInBattle.strPoint = 0;
        ChangeStrPoint(StaticData.StrRecover);

        battleDesTransform.gameObject.SetActive(false);

        inventoryPackInBattle.Reset();

        NextPace();


        Sound.Instance.PlayEffect("开场动作");
    }

    /// <summary>
    /// Pushes both sides' stats to their StatUI panels and redraws the Tili and Neili texts.
    /// Resetting the caches here makes the first CostTili or CostNeili of a battle compare against
    /// the current values, not against values left from an earlier battle.
    /// </summary>
    void UpdateStat()
    {
        playerStat.UpdateStat(gameData.Stats, true);
        enemyStat.UpdateStat(activatedEnemy.stats, false);


        // 刷新一波数据bar
        tiliCache = gameData.Tili;
        neiliCache = gameData.Neili;

        TiliValue.text = gameData.Tili + "/" + gameData.MaxTili;
        NeiliValue.text = gameData.Neili + "/" + gameData.MaxNeili;

    }

    /// <summary>
    /// Ends a battle from either side; clearing isActive makes the CalculateDmg loop stop at its
    /// next slot check and makes StartTurnPace return early. A lost battle against an enemy whose
    /// info has losingBattle set is a scripted loss: health is set to 5, the screen closes at once
    /// and the plot moves on, with no summary and no loss sound. Every other outcome shows the
    /// summary with the enemy's lootedMoney, and a win may add one possibleLootedBag item.
    /// </summary>
    public void EndBattle(bool isWinning)
    {
        Debug.Log("EndBattle");
        // Undoes the 1.1 zoom from the fight phase.
        transform.DOScale(1f, 0.5f);
        isActive = false;

        cardChoose.ClearHolders();
        playerCardHolder.ClearHolders();
        enemyCardHolder.ClearHolders();

        Debug.Log(activatedEnemy + " : ActivatedEnemy ");
        Debug.Log(activatedEnemy.enemyInfo + " : ActivatedEnemy.enemyinfo ");
        if (activatedEnemy.enemyInfo.losingBattle && !isWinning)
        {
            gameData.Health = 5;
            Close();
            PlotSystem.Instance.NextAction();
        }
        else
        {
            battleSummary.Show(isWinning, activatedEnemy.enemyInfo.lootedMoney);

            // 获得战利品（50%概率掉落）
            if (isWinning)
            {
                Sound.Instance.PlayEffect("战斗结束");
                // The roll is a float from 0 to 1, so with a monsterDropRate of 0.3 a roll of 0.2
                // drops the item and 0.4 does not.
                if (UnityEngine.Random.Range(0f, 1f) < StaticData.monsterDropRate)
                {
                    WarningMsgManager.Instance.ShowMsg("获得物品： " + DataBaseAccess.Instance.AllItems[activatedEnemy.enemyInfo.possibleLootedBag].Name, WarningColor.white);
                    gameData.GetItem(activatedEnemy.enemyInfo.possibleLootedBag, 1);
                }
            }
            else
            {
                Sound.Instance.PlayEffect("战斗失败");
            }
        }



        // Cleared last because the branches above still read its enemyInfo.
        activatedEnemy = null;

        Sound.Instance.StopBgMusic();

    }
    /// <summary>
    /// Stops any running health-bar animations, destroys the monster instance and returns to normal
    /// mode. The update events let listeners refresh the health, money, Neili and Tili changed
    /// during the battle, and EndBattle is sent after them.
    /// </summary>
    public void Close()
    {
        enemyHealthBar.StopAllCoroutines();
        playerHealthBar.StopAllCoroutines();
        Destroy(enemy.gameObject);
        gameObject.SetActive(false);
        GameManager.Instance.ChangeGameMode(GameMode.Normal);

        SendEvent(EventCode.OnUpdateHealth);
        SendEvent(EventCode.OnUpdateMoney);
        SendEvent(EventCode.OnUpdateNeili);
        SendEvent(EventCode.OnUpdateTili);

        SendEvent(EventCode.EndBattle);
        Sound.Instance.PlayBgMusic("Eastern");
    }

    // 逻辑：一个阶段结束之后“发布”广播"NextBattlePace",再调用NextPace来进入下一阶段

    void NextPace()
    {
        // Moves the cycle one step (StartTurn, BaseCard, Miji, FightAnim, TurnOver, then StartTurn
        // again) and starts the new phase. It is called from Execute on NextBattlePace, from
        // StartBattle, from StartTurnPace and at the end of CalculateDmg, so StartTurn and
        // FightAnim pass on by themselves while the other phases wait for the event.
        switch (currentPace)
        {
            // 每回合开始
            case (BattlePace.StartTurn):
                {
                    currentPace = BattlePace.BaseCard;
                    Debug.Log(" CurrentPace: " + currentPace);

                    StartBaseCardPace();
                    break;
                }
            // 出说招基础牌
            case (BattlePace.BaseCard):
                {
                    currentPace = BattlePace.Miji;
                    Debug.Log(" CurrentPace: " + currentPace);

                    StartMijiCardPace();
                    break;

                }
            // 出说招赋能牌
            case (BattlePace.Miji):
                {
                    currentPace = BattlePace.FightAnim;
                    Debug.Log(" CurrentPace: " + currentPace);
                    StartFightAnimPace();

                    break;
                }
            // 战斗动画
            case (BattlePace.FightAnim):
                {
                    currentPace = BattlePace.TurnOver;

                    Debug.Log(" CurrentPace: " + currentPace);

                    StartTurnOverPace();
                    break;
                }
            //回合结束
            case (BattlePace.TurnOver):
                {
                    currentPace = BattlePace.StartTurn;
                    Debug.Log(" CurrentPace: " + currentPace);

                    StartTurnPace();
                    break;
                }
        }
    }

    /// <summary>
    /// Ticks both sides' stats for the turn, each with a callback that redraws its StatUI, then
    /// replays the player's health bar at the current health and moves straight on to BaseCard.
    /// </summary>
    void StartTurnPace()
    {
        gameData.Stats.OnTurnOver(() => { StatUI.OnUpdateStat.Invoke(gameData.Stats, true); });
        EntityStat enemyStats = activatedEnemy.stats;
        enemyStats.OnTurnOver(() => { StatUI.OnUpdateStat.Invoke(enemyStats, false); });
        // A poison tick that killed the enemy has ended the battle: no new turn is dealt.
        if (!isActive)
        {
            return;
        }

        playerHealthBar.ReduceHealthAnim(gameData.Health, gameData.MaxHealth);


        NextPace();


    }


    /// <summary>
    /// Runs the enemy's end-of-turn action, zooms back out, slides both bodies and both bars to
    /// their start positions, re-enables the attack button and grants StrRecover points. It does
    /// not advance the cycle; the next turn begins on the next NextBattlePace event.
    /// </summary>
    void StartTurnOverPace()
    {
        activatedEnemy.TurnOverAction();

        transform.DOScale(1f, 0.5f);

        // 回合结束之后所有东西回到原位

        characterControl.transform.DOMoveX(EntityStartTrans[0].position.x, 0.5f);
        enemy.transform.DOMoveX(EntityStartTrans[1].position.x, 0.5f);
        playerHealthBar.transform.DOMoveX(EntityStartTrans[0].position.x, 0.5f);
        enemyHealthBar.transform.DOMoveX(EntityStartTrans[1].position.x, 0.5f);

        playerCardHolder.SetAttackButotn(true);

        ChangeStrPoint(StaticData.StrRecover);


    }




    /// <summary>
    /// Deals 5 player and 3 enemy base cards, each drawn independently from the id lists, so
    /// duplicates are possible. The integer Random.Range excludes its upper bound, so with 4 ids
    /// the index runs from 0 to 3. Both lists need at least one entry, since Range(0, 0) returns 0
    /// and indexing an empty list throws.
    /// </summary>
    void StartBaseCardPace()
    {
        inventoryPackInBattle.ShowOrHideButton(true);

        List<SingleBaseCard> playerBaseCards = new List<SingleBaseCard>();
        for (int i = 0; i < 5; i++)
        {
            playerBaseCards.Add(cardPool.GetBaseCard(gameData.BaseCards[UnityEngine.Random.Range(0, gameData.BaseCards.Count)]));

        }

        // Three, matching the three slots that CalculateDmg resolves.
        SingleBaseCard[] enemyBaseCards = new SingleBaseCard[3];
        for (int i = 0; i < 3; i++)
        {
            enemyBaseCards[i] = cardPool.GetBaseCard(activatedEnemy.enemyInfo.baseCards[UnityEngine.Random.Range(0, activatedEnemy.enemyInfo.baseCards.Count)]);
        }

        cardChoose.InitPanel_BaseCard(playerBaseCards);
        enemyCardHolder.InitPanel_BasePace(enemyBaseCards);
        playerCardHolder.InitPanel_BasePace();
    }

    /// <summary>
    /// Offers at most mijiMax learned miji cards. The learned list is copied and random entries are
    /// removed until it fits, so the kept cards stay in learned order; with 5 learned and a mijiMax
    /// of 3, two are removed. With mijiMax or fewer learned, all of them are offered.
    /// </summary>
    void StartMijiCardPace()
    {
        Sound.Instance.PlayEffect("赋能");

        List<SingleMijiCard> playerMijiCards = new List<SingleMijiCard>();
        List<string> remainingMijiList = new List<string>();

        foreach (string mijiName in gameData.LearnedMiji)
        {
            remainingMijiList.Add(mijiName);
        }

        while (remainingMijiList.Count > StaticData.mijiMax)
        {
            remainingMijiList.RemoveAt(UnityEngine.Random.Range(0, remainingMijiList.Count));
        }

        foreach (string mijiName in remainingMijiList)
        {
            playerMijiCards.Add(cardPool.GetMijiCard(mijiName));
        }

        cardChoose.InitPanel_MijiCard(playerMijiCards);
        playerCardHolder.InitPanel_MijiPace();
    }

    /// <summary>
    /// Hides the inventory button, zooms in, slides the bodies and bars to the battle positions,
    /// locks the attack button and starts CalculateDmg, whose first slot resolves in the same
    /// frame.
    /// </summary>
    void StartFightAnimPace()
    {
        Sound.Instance.PlayEffect("出战");
        inventoryPackInBattle.ShowOrHideButton(false);

        transform.DOScale(1.1f, 0.5f);
        playerHealthBar.transform.DOMoveX(EntityBattleTrans[0].position.x, 0.5f);
        enemyHealthBar.transform.DOMoveX(EntityBattleTrans[1].position.x, 0.5f);

        characterControl.transform.DOMoveX(EntityBattleTrans[0].position.x, 0.5f);
        enemy.transform.DOMoveX(EntityBattleTrans[1].position.x, 0.5f);

        playerCardHolder.SetAttackButotn(false);
        startFightCo = StartCoroutine(CalculateDmg());

        cardChoose.ClearHolders();

    }

    Coroutine startFightCo;




    /// <summary>
    /// Resolves the three played slots in order, one per second, pairing enemy slot i with player
    /// slot i by card type; both slots must be filled. Damage goes through DealtDmg and is clamped
    /// at 0. Enemy damage reaches the player through EnemyDealCardDmgAct, and player damage reaches
    /// the enemy through PlayerDealCardDmgAct. Then the player card's selfBuff and enemyDebuff and
    /// the enemy card's enemyDebuff are sent as stat events. A player death ends the battle and the
    /// coroutine at once; otherwise both bodies reset after the last slot and another second, and
    /// NextPace moves to TurnOver.
    /// </summary>
    IEnumerator CalculateDmg()
    {

        SingleBaseCard[] enemyCards = enemyCardHolder.FilledCards;
        SingleBaseCard[] playerCards = playerCardHolder.FilledCards;

        // 对逐个的出战牌进行运算

        for (int i = 0; i < 3; i++)
        {
            // EndBattle clears this, so once the battle has ended no further slots resolve.
            if (!isActive)
            {
                break;
            }
            if (enemyCards[i].CardType == CardType.Attack && playerCards[i].CardType == CardType.Attack)
            {
                // 双攻击
                enemy.AttackAnim();
                characterControl.AttackAnim();

                Sound.Instance.PlayEffect("攻击破防");
                // One Shield stack absorbs the whole enemy hit, whatever its size, and is spent
                // instead of health.
                if (gameData.Stats.stats.ContainsKey(StatType.Shield))
                {
                    gameData.LostStat(StatType.Shield, 1);
                    floatingTextPool.ShowText(Color.yellow, "气盾", characterControl.transform);

                }

                else
                {
                    int dmgToPlayer = DealtDmg(enemyCards[i].Value, activatedEnemy.stats, gameData.Stats);
                    if(dmgToPlayer <= 0)
                    {
                        dmgToPlayer = 0;
                    }
                    EnemyDealCardDmgAct(dmgToPlayer);
                    // Checked right after the hit, so a dead player ends the battle before the
                    // player's own attack in this slot lands.
                    if (gameData.Health <= 0)
                    {
                        EndBattle(false);
                        yield break;
                    }
                    playerHealthBar.ReduceHealthAnim(gameData.Health, gameData.MaxHealth);
                }
                // The player's attack still lands even when the shield took the enemy's hit; with
                // a Weak larger than the card value it deals 0.
                int dmgToEnemy = DealtDmg(playerCards[i].Value, gameData.Stats, activatedEnemy.stats);
                if (dmgToEnemy <= 0)
                {
                    dmgToEnemy = 0;
                }

                Debug.Log(activatedEnemy.enemyInfo.name + "受到伤害" + dmgToEnemy);
                PlayerDealCardDmgAct(dmgToEnemy);

                if (playerCards[i] == null || enemyCards[i] == null)
                {
                    yield break;
                }

                // The player card's selfBuff stacks go to the player, and its enemyDebuff stacks
                // go to the enemy, through the static EventCode helpers.
                if (playerCards[i].selfBuff.Count > 0)
                {
                    foreach (var stat in playerCards[i].selfBuff)
                    {
                        EventCode.PlayerGettingStat((StatType)stat.stat, stat.stack);
                    }
                }
                if (playerCards[i].enemyDebuff.Count > 0)
                {
                    foreach (var stat in playerCards[i].enemyDebuff)
                    {
                        EventCode.EnemyGettingStat((StatType)stat.stat, stat.stack);
                    }
                }

                // The enemy card's enemyDebuff goes to its opponent, the player.
                if (enemyCards[i].enemyDebuff.Count > 0)
                {

                    foreach (var stat in enemyCards[i].enemyDebuff)
                    {

                        EventCode.PlayerGettingStat((StatType)stat.stat, stat.stack);
                    }

                }


                if (playerCards[i].cardSpecial.Count > 0)
                {
                    // DrawBlood heals by the damage after clamping, so a hit reduced to 0 heals
                    // nothing.
                    if (playerCards[i].cardSpecial.Contains(CardSpecial.DrawBlood))
                    {
                        gameData.ChangeHealth(dmgToEnemy);
                        playerHealthBar.AddHealthAnim(gameData.Health, gameData.MaxHealth);
                    }
                    // Cleanse runs after this slot's enemy debuffs were sent to the player.
                    if (playerCards[i].cardSpecial.Contains(CardSpecial.Cleanse))
                    {

                        gameData.ClearNegativeStat();
                    }
                }




            }
            else if (enemyCards[i].CardType == CardType.Attack && playerCards[i].CardType == CardType.Defense)
            {
                // 攻击 + 防御
                enemy.AttackAnim();
                characterControl.DefenseAnim();

                Sound.Instance.PlayEffect("防御");
                // Defense is subtracted after the attacker's modifiers: an enemy card of 5 with
                // Strong 2 against a defense of 4 leaves 7 - 4 = 3. A Shield stack is spent only
                // when some damage gets through, so a fully blocked hit keeps the shield.
                int dmgToPlayer = DealtDmg(enemyCards[i].Value, activatedEnemy.stats, gameData.Stats) - playerCards[i].Value;
                if (dmgToPlayer <= 0)
                {
                    dmgToPlayer = 0;
                }
                else if (gameData.Stats.stats.ContainsKey(StatType.Shield))
                {
                    gameData.LostStat(StatType.Shield, 1);
                    floatingTextPool.ShowText(Color.yellow, "气盾", characterControl.transform);

                }
                else
                {
                    EnemyDealCardDmgAct(dmgToPlayer);
                    if (gameData.Health <= 0)
                    {
                        EndBattle(false);
                        yield break;
                    }
                    playerHealthBar.ReduceHealthAnim(gameData.Health, gameData.MaxHealth);
                }



                if (playerCards[i] == null || enemyCards[i] == null)
                {
                    yield break;
                }

                if (playerCards[i].selfBuff.Count > 0)
                {
                    foreach (var stat in playerCards[i].selfBuff)
                    {
                        EventCode.PlayerGettingStat((StatType)stat.stat, stat.stack);
                    }
                }


                if (playerCards[i].enemyDebuff.Count > 0)
                {
                    foreach (var stat in playerCards[i].enemyDebuff)
                    {
                        EventCode.EnemyGettingStat((StatType)stat.stat, stat.stack);
                    }
                }
                if (enemyCards[i].enemyDebuff.Count > 0)
                {

                    foreach (var stat in enemyCards[i].enemyDebuff)
                    {
                        EventCode.PlayerGettingStat((StatType)stat.stat, stat.stack);
                    }

                }
                // No DrawBlood in this pairing, since the player's card deals no damage here.
                if (playerCards[i].cardSpecial.Count > 0)
                {
                    if (playerCards[i].cardSpecial.Contains(CardSpecial.Cleanse))
                    {
                        gameData.ClearNegativeStat();
                    }
                }


            }
            else if (enemyCards[i].CardType == CardType.Defense && playerCards[i].CardType == CardType.Attack)
            {
                // 防御 + 攻击
                enemy.DefenseAnim();
                characterControl.AttackAnim();
                // Mirror of the case above: a player card of 6 with Weak 1 gives 5, and an enemy
                // defense of 3 leaves 2; at 0 or below the blocked sound plays.
                int dmgToEnemy = -enemyCards[i].Value + DealtDmg(playerCards[i].Value, gameData.Stats, activatedEnemy.stats);
                if (dmgToEnemy <= 0)
                {
                    Sound.Instance.PlayEffect("攻击未破防");
                    dmgToEnemy = 0;
                }
                else
                {
                    Sound.Instance.PlayEffect("攻击破防");
                }
                Debug.Log(activatedEnemy.enemyInfo.name + "受到伤害" + dmgToEnemy);
                // Invoked even when the damage is 0.
                PlayerDealCardDmgAct(dmgToEnemy);



                if (playerCards[i] == null || enemyCards[i] == null)
                {
                    yield break;
                }

                if (playerCards[i].selfBuff.Count > 0)
                {
                    foreach (var stat in playerCards[i].selfBuff)
                    {
                        EventCode.PlayerGettingStat((StatType)stat.stat, stat.stack);
                    }
                }


                if (playerCards[i].enemyDebuff.Count > 0)
                {
                    foreach (var stat in playerCards[i].enemyDebuff)
                    {
                        EventCode.EnemyGettingStat((StatType)stat.stat, stat.stack);
                    }
                }
                if (enemyCards[i].enemyDebuff.Count > 0)
                {

                    foreach (var stat in enemyCards[i].enemyDebuff)
                    {
                        EventCode.PlayerGettingStat((StatType)stat.stat, stat.stack);
                    }

                }

                if (playerCards[i].cardSpecial.Count > 0)
                {
                    if (playerCards[i].cardSpecial.Contains(CardSpecial.DrawBlood))
                    {
                        // Heals the clamped damage, 2 in the example above.
                        gameData.ChangeHealth(dmgToEnemy);
                        playerHealthBar.AddHealthAnim(gameData.Health, gameData.MaxHealth);
                    }
                    if (playerCards[i].cardSpecial.Contains(CardSpecial.Cleanse))
                    {

                        gameData.ClearNegativeStat();
                    }
                }

            }
            else if (enemyCards[i].CardType == CardType.Defense && playerCards[i].CardType == CardType.Defense)
            {
                //双防御

                enemy.DefenseAnim();
                // Neither side takes damage here; only the stat events and Cleanse apply.
                characterControl.DefenseAnim();
                Sound.Instance.PlayEffect("防御");


                if (playerCards[i] == null || enemyCards[i] == null)
                {
                    yield break;
                }
                if (playerCards[i].selfBuff.Count > 0)
                {
                    foreach (var stat in playerCards[i].selfBuff)
                    {
                        EventCode.PlayerGettingStat((StatType)stat.stat, stat.stack);
                    }
                }

                if (playerCards[i].enemyDebuff.Count > 0)
                {
                    foreach (var stat in playerCards[i].enemyDebuff)
                    {
                        EventCode.EnemyGettingStat((StatType)stat.stat, stat.stack);
                    }
                }
                if (enemyCards[i].enemyDebuff.Count > 0)
                {

                    foreach (var stat in enemyCards[i].enemyDebuff)
                    {
                        EventCode.PlayerGettingStat((StatType)stat.stat, stat.stack);
                    }

                }
                if (playerCards[i].cardSpecial.Count > 0)
                {

                    if (playerCards[i].cardSpecial.Contains(CardSpecial.Cleanse))
                    {
                        gameData.ClearNegativeStat();
                    }
                }



            }
            // Both cards' ClearExtra runs and slot i is emptied in both holders before the
            // one-second wait.
            enemyCards[i].ClearExtra();
            playerCards[i].ClearExtra();


            playerCardHolder.ClearCards(i, true);
            enemyCardHolder.ClearCards(i, true);
            yield return new WaitForSeconds(1f);
        }
        // Skipped when the battle ended during the slots, so no phase change follows EndBattle.
        if (isActive)
        {

            yield return new WaitForSeconds(1f);
            // 清除战斗结果，变回起始位置
            enemy.Reset();
            characterControl.Reset();

            // 进入下一阶段
            NextPace();
        }



    }



    /// <summary>
    /// Applies only the attacker's Weak or Strong to a base value, and Weak wins when both are
    /// present. Base 5 with Weak 2 gives 3, and base 5 with only Strong 3 gives 8. The result can
    /// be negative, since base 2 with Weak 5 gives -3, which the callers clamp to 0.
    /// </summary>
    public int DealtDmg(int baseDmg, EntityStat attacker, EntityStat defenser)
    {
        //直接出牌角色受到四维以外的状态计算：（只包括self-buff的stats）

        Dictionary<StatType, int> attackerStat = attacker.stats;
        if (attackerStat.ContainsKey(StatType.Weak))
        {
            baseDmg = baseDmg - attackerStat[StatType.Weak];

        }
        else if (attackerStat.ContainsKey(StatType.Strong))
        {
            baseDmg = baseDmg + attackerStat[StatType.Strong];

        }

        return baseDmg;
    }






    /// <summary>
    /// True from StartBattle until EndBattle; it gates the slot loop, the end of the fight phase
    /// and StartTurnPace.
    /// </summary>
    bool isActive;



    Transform battleDesTransform;

    /// <summary>
    /// Handles the five event codes registered in Init; the int casts unbox args, so those events
    /// must carry a boxed int.
    /// </summary>
    public override void Execute(string eventcode, object args)
    {
        switch (eventcode)
        {
            case (EventCode.NextBattlePace):
                {
                    NextPace();
                    break;
                }
            case (EventCode.StartBattle):
                {
                    StartBattle((int)args);
                    break;
                }
            case (EventCode.UseNeliInBattle):
                {
                    CostNeili((int)args);
                    break;
                }
            case (EventCode.UseTiliInBattle):
                {
                    CostTili((int)args);
                    break;
                }

            case (EventCode.ChangeStrPointInBattle):
                {
                    ChangeStrPoint((int)args);
                    break;
                }
        }
    }











    /// <summary>
    /// Spends Tili after the Couraged reduction, clamped to the range 0 to value: a cost of 3 with
    /// Couraged 1 spends 2, and with Couraged 5 spends 0. The text flashes red and fades to
    /// tiliColor over one second only when Tili fell below the cached value; after that the cache
    /// and the text are updated.
    /// </summary>
    public void CostTili(int value)
    {
        if (gameData.Stats.stats.ContainsKey(StatType.Couraged))
        {
            value = Mathf.Clamp(value - gameData.Stats.stats[StatType.Couraged] ,0, value);

        }
        gameData.ChangeTili(-value);
        if (tiliCache > gameData.Tili)
        {
            TiliValue.color = Color.red;
            TiliValue.DOColor(StaticData.tiliColor, 1f).SetEase(Ease.InQuint);
        }
        tiliCache = gameData.Tili;
        TiliValue.text = gameData.Tili + "/" + gameData.MaxTili;
    }

    /// <summary>
    /// Works like CostTili, with Energetic reducing the Neili cost and neiliColor as the resting
    /// color.
    /// </summary>
    public void CostNeili(int value)
    {
        if (gameData.Stats.stats.ContainsKey(StatType.Energetic))
        {
            value = Mathf.Clamp(value - gameData.Stats.stats[StatType.Energetic], 0, value);

        }
        gameData.ChangeNeili(-value);
        if (neiliCache > gameData.Neili)
        {
            NeiliValue.color = Color.red;
            NeiliValue.DOColor(StaticData.neiliColor, 1f).SetEase(Ease.InQuint);
        }
        neiliCache = gameData.Neili;

        NeiliValue.text = gameData.Neili + "/" + gameData.MaxNeili;
    }

    /// <summary>
    /// Adds amount to the shared strength points, clamped to the range 0 to maxStrPoint: with a max
    /// of 5, 4 + 3 gives 5 and 1 - 3 gives 0. A positive amount flashes green and zero or negative
    /// flashes red, and either one fades back to strColor over one second.
    /// </summary>
    public void ChangeStrPoint(int amount)
    {
        sharedInfoInBattle.strPoint = Mathf.Clamp(sharedInfoInBattle.strPoint + amount, 0, StaticData.maxStrPoint);
        if (amount > 0)
        {
            strPointValue.color = Color.green;
        }
        else
        {
            strPointValue.color = Color.red;
        }
        strPointValue.DOColor(StaticData.strColor, 1f).SetEase(Ease.InQuint);
        strPointValue.text = sharedInfoInBattle.strPoint + "/" + StaticData.maxStrPoint;
    }




    Text NeiliValue;
    Text TiliValue;

    /// <summary>
    /// Last shown Tili and Neili, compared with the new values to decide whether to flash red.
    /// </summary>
    int tiliCache = 0;
    int neiliCache = 0;

    Text strPointValue;


    Button questionMark;



    #region Debug
    /// <summary>
    /// Static damage hooks for CalculateDmg: PlayerDealCardDmgAct carries damage to the enemy and
    /// EnemyDealCardDmgAct carries damage to the player. Both are invoked without null checks, so
    /// each needs a handler before a fight phase.
    /// </summary>
    public static Action<int> PlayerDealCardDmgAct;
    public static Action<int> EnemyDealCardDmgAct;

    public static Action<bool> EndBattleAct;

    /// <summary>
    /// Pressing K sends 100 damage to the enemy through the same hook the cards use; Update only
    /// runs while the screen is active.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.K))
        {
            PlayerDealCardDmgAct(100);
        }
    }

    #endregion
}
