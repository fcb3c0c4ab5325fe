/*
 * Builds one Enemy for each serialized EnemyInfo at Init, keeps them keyed by the info's id, and
 * fills a static id-to-name table alongside. Every enemy's OnTurnOverAct starts with
 * NextBattlePace. InitEnemy then attaches the behaviour tied to specific ids. EnemySpawn returns
 * that same cached instance on every call instead of creating a new one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class EnemyPool : MonoBase
{
    [SerializeField]
    List<EnemyInfo> enemiesInfo;
    Dictionary<int, Enemy> theEnemies = new Dictionary<int, Enemy>();

    /// <summary>
    /// Static and rebuilt on each Init, so its entries match the last pool that was initialized.
    /// BackMountWindow looks names up with the id that StaticData.PickEnemyIndexByDay returns.
    /// </summary>
    public static Dictionary<int, string> enemyName;

    public override void Init()
    {
        enemyName = new Dictionary<int, string>();

        for (int i = 0; i < enemiesInfo.Count; i++)
        {
            Enemy e = new Enemy();
            // Assigned before InitEnemy, so the += handlers added there for some ids run after the
            // battle-pace event within the same turn-over call.
            e.OnTurnOverAct = NextBattlePace;
            InitEnemy(e,i);
            enemyName.Add(enemiesInfo[i].id, enemiesInfo[i].name);
            Debug.Log(i+" "+ enemiesInfo[i].name);
        }
    }

    private void InitEnemy(Enemy thisEnemy,int index)
    {
        thisEnemy.enemyInfo = enemiesInfo[index];
        int id = thisEnemy.enemyInfo.id;
        // Dictionary.Add throws on a repeated id, so each EnemyInfo needs a distinct id; the Add
        // to enemyName has the same rule.
        theEnemies.Add(id, thisEnemy);
        switch (id)
        {
            case 1:
                {
                    // Id 1 takes 10 damage each time OnTurnOverAct fires, after the pace event.
                    thisEnemy.OnTurnOverAct+=
                        () => { thisEnemy.TakeDamage(10);
                        };
                    break;
                }
            case 2:
                {
                    // Hooking the damage event happens in OnSpawn; Enemy.Spawn unhooks the last
                    // battle's handler before calling it.
                    thisEnemy.OnSpawn =
                        () => {
                            BattleSceneUI.EnemyDealCardDmgAct += thisEnemy.DealthEnemyBonus;
                        };
                    break;
                }
            case 3:
                {
                    // 受到攻击有概率变虚弱
                    thisEnemy.OnTakeDamage =
                        () => {
                            // Range(0f,1f) includes both ends, so values below 0.5 give roughly an
                            // even chance of one Weak stack on the player per hit.
                            if (UnityEngine.Random.Range(0f, 1f) < 0.5f)
                            {
                                EventCode.PlayerGettingStat.Invoke(StatType.Weak, 1);
                            }
                        };
                    break;
                }
            case 4:
                {
                    // Id 4 gets a fixed dodge rate and no callbacks.
                    thisEnemy.dodgeRate = 0.2f;
                    break;
                }
            case 5:
                {
                    // Ids 5, 8, 11 and 12 attach the same damage hook as id 2, wired on spawn
                    // rather than at Init.
                    thisEnemy.OnSpawn =
                        () => { BattleSceneUI.EnemyDealCardDmgAct += thisEnemy.DealthEnemyBonus;

                        };
                    break;
                }
            case 6:
                {
                    thisEnemy.OnTurnOverAct +=
                        () =>
                        {

                            // Id 6 gains two Strong stacks at every turn over, so its stacks grow
                            // with the length of the battle.
                            EventCode.EnemyGettingStat.Invoke(StatType.Strong, 2);
                        };
                    break;
                }
            case 7:
                {
                    thisEnemy.OnTakeDamage =
                        () =>
                        {

                            // Id 7 gains two Strong stacks each time it takes damage, so its
                            // stacks grow with every hit.
                            EventCode.EnemyGettingStat.Invoke(StatType.Strong, 2);
                        };
                    break;
                }
            case 8:
                {
                    thisEnemy.OnSpawn =
                        () =>
                        {

                            BattleSceneUI.EnemyDealCardDmgAct += thisEnemy.DealthEnemyBonus;
                        };
                    break;
                }

            case 10:
                {
                    thisEnemy.OnTurnOverAct += () =>
                     {
                         // Id 10 deals 5 extra damage at each turn over.
                         thisEnemy.EnemyDealAdditionalDamage(5);


                     };
                    break;

                }
            case 11:
                {
                    thisEnemy.OnSpawn = () => {
                        BattleSceneUI.EnemyDealCardDmgAct += thisEnemy.DealthEnemyBonus;
                    };
                    break;
                }

            case 12:
                {
                    thisEnemy.OnSpawn = () => {
                        BattleSceneUI.EnemyDealCardDmgAct += thisEnemy.DealthEnemyBonus;
                    };
                    break;
                }
            default:
                break;
        }
    }
    void NextBattlePace()
    {
        SendEvent(EventCode.NextBattlePace, null);
    }

    public Enemy EnemySpawn(int id)
    {
        // Returns null for an unknown id, so callers must check the result. For a known id, Spawn
        // runs again on the cached object.
        if (!theEnemies.ContainsKey(id))
            return null;
        Enemy ans = theEnemies[id];
        ans.Spawn();
        return ans;
    }
}
