/*
 * Keeps one enemy's battle state and routes damage to it. Spawn restores full health and fresh
 * stats, sends card damage from the player to BeHit and poison ticks to TakeDamage, and points
 * EventCode.EnemyGettingStat at this enemy's GetStat. TakeDamage clamps health at zero, updates
 * the health bar and runs OnDieAct when health reaches zero. Any later damage is ignored until the
 * next Spawn.
 */
using System;
using UnityEngine;

/// <summary>
/// 战斗中的敌人：血量、状态、闪避，以及EnemyPool按id挂上的行为。
/// One instance per enemy id is kept by EnemyPool and spawned again for every battle.
/// </summary>
public class Enemy
{
    public EnemyInfo enemyInfo;

    public int currentHealth;

    public EntityStat stats = new EntityStat();

    /// <summary>
    /// 被卡牌攻击时闪避的概率
    /// </summary>
    public float dodgeRate;

    public Action OnDieAct;
    public Action OnTurnOverAct;
    public Action OnSpawn;
    public Action OnTakeDamage;

    /// <summary>
    /// 每场战斗开始：满血、清空状态，接上本场的伤害与状态通道
    /// </summary>
    public void Spawn()
    {
        currentHealth = enemyInfo.health;
        stats = new EntityStat();
        // Poison ticks go straight to TakeDamage, so they skip the dodge roll and never trigger
        // OnTakeDamage.
        stats.takePoisonDmgAct = TakeDamage;
        BattleSceneUI.PlayerDealCardDmgAct += BeHit;
        EventCode.EnemyGettingStat = GetStat;
        // 上一场留下的加成先摘掉，OnSpawn再挂上，避免叠加
        BattleSceneUI.EnemyDealCardDmgAct -= DealthEnemyBonus;
        if (OnSpawn != null)
        {
            OnSpawn();
        }
    }

    /// <summary>
    /// 卡牌攻击：先判定闪避，命中且有伤害才算受到攻击
    /// </summary>
    void BeHit(int dmg)
    {
        // The roll is a float from 0 to 1. With dodgeRate 0.25, rolls below 0.25 dodge, about one
        // hit in four. With dodgeRate 0 nothing dodges, because 0 < 0 is false.
        if (UnityEngine.Random.Range(0f, 1f) < dodgeRate)
        {
            WarningMsgManager.Instance.ShowMsg(enemyInfo.name + "闪避了攻击", WarningColor.white);
            return;
        }
        TakeDamage(dmg);
        // OnTakeDamage fires only when the hit leaves the enemy alive. A killing blow runs
        // OnDieAct inside TakeDamage instead.
        if (dmg > 0 && currentHealth > 0 && OnTakeDamage != null)
        {
            OnTakeDamage();
        }
    }

    public void TakeDamage(int dmg)
    {
        if (currentHealth <= 0 || dmg <= 0)
        {
            return;
        }
        // Example: 5 health and 8 damage gives 0, not -3. Because of this, the zero check below
        // and the guard above both hold.
        currentHealth = Mathf.Max(currentHealth - dmg, 0);
        EventManager.Instance.OnSendEvent(EventCode.ChangeHealthBar, new HealthBarChangeArgs { isPlayer = false, currentHealth = currentHealth, maxHealth = enemyInfo.health });
        if (currentHealth <= 0)
        {
            // Removes the poison bonus on death, so a dead enemy's hooked bonus no longer poisons
            // the player.
            BattleSceneUI.EnemyDealCardDmgAct -= DealthEnemyBonus;
            OnDieAct();
        }
    }

    public void TurnOverAction()
    {
        OnTurnOverAct();
    }

    /// <summary>
    /// 敌人的招式打中玩家时，伤口带毒：玩家中毒一层
    /// </summary>
    public void DealthEnemyBonus(int dmg)
    {
        if (dmg > 0)
        {
            EventCode.PlayerGettingStat(StatType.Poisoned, 1);
        }
    }

    /// <summary>
    /// 卡牌以外对玩家造成的额外伤害，血量归零则战斗失败
    /// </summary>
    public void EnemyDealAdditionalDamage(int dmg)
    {
        GameData gd = Singleton<GameManager>.Instance.GameData;
        gd.ChangeHealth(-dmg);
        EventManager.Instance.OnSendEvent(EventCode.ChangeHealthBar, new HealthBarChangeArgs { isPlayer = true, currentHealth = gd.Health, maxHealth = gd.MaxHealth });
        // The player's own health decides a loss here. False passed to EndBattleAct marks the
        // battle as lost.
        if (gd.Health <= 0)
        {
            BattleSceneUI.EndBattleAct(false);
        }
    }

    void GetStat(StatType stat, int stack)
    {
        stats.AddStat(stat, stack);
        // Redraws the status icons from this enemy's stats right after the stack is added.
        StatUI.OnUpdateStat(stats, false);
    }
}
