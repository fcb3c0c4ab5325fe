/*
 * Rolls the reward for one exploration click of this location by overriding
 * ExploreWindow.CalculateRewardStuff, and returns the text the base window shows. An enemy
 * encounter replaces every other reward, and it can only happen while the shared
 * tempDataBlock.IsMetEnemy flag is unset. Otherwise money is always given, then medicine and a
 * secret manual are rolled separately, and each line of text is appended in that order.
 */
using System.Collections.Generic;
using UnityEngine;

public class BackMountWindow :ExploreWindow
{

    public override string CalculateRewardStuff()
    {
        // Random.Range(0,100) yields 0..99, so values 0..24 trigger the encounter, a 25 in 100
        // chance. The flag is set right after, so later clicks skip this branch.
        if( !Singleton < GameManager>.Instance.tempDataBlock.IsMetEnemy && Random.Range(0,100)<25)
        {
            int enemyIndex = StaticData.PickEnemyIndexByDay();
            StartBattle(enemyIndex);
            Singleton<GameManager>.Instance.tempDataBlock.IsMetEnemy = true;
            return "遭遇到了" + EnemyPool.enemyName[enemyIndex];
        }

        string ans = RewardMoney();
        if (Random.Range(1, 101) < 70)
        {
            ans += RewardMedi();
        }
        // The manual chance shrinks with each manual owned or learned. With 2 owned and 3 learned
        // the bound is 5, so only rolls 1..4 pass; at a bound of 1 or less the roll never passes.
        if (Random.Range(1,101)<10- gd.OwnedMiji.Count -gd.LearnedMiji.Count)
        {
            ans+=RewardMiJi();
        }
        return ans;
    }
    public string RewardMedi()
    {
        string ans = string.Empty;
        Dictionary<string,int> possibles = new Dictionary<string,int>();
        foreach (KeyValuePair<string, SupplyInfo> item in Singleton<DataBaseAccess>.Instance.AllMedis)
        {
            possibles.Add(item.Value.ID, StaticData.Weight(item.Value.itemLevel));
        }
        Debug.Log("可能食物数量" + possibles.Count);
        string itemId = StaticData.PickItemByWeight(possibles);

        SupplyInfo supplyInfo = Singleton<DataBaseAccess>.Instance.AllMedis[itemId];
        int itemWeight = StaticData.Weight(supplyInfo.itemLevel);
        int amount = 1;
        int r = Random.Range(1, 101);
        // Rarer levels carry smaller weights and so a lower double chance. Green weight 40 gives
        // 5+6=11 (rolls 1..10), blue 10 gives 6, and purple 2 gives 5.
        int doubleChance=5+ itemWeight/6;
        if (r < doubleChance)
        {
            amount = 2;
        }
        ans = "获得药物： " + supplyInfo.Name + " X" + amount +"\n";
        
        gd.GetItem(itemId, amount);
        // Removing the first pick makes the second medicine, if one is rolled, a different item.
        possibles.Remove(itemId);
        if (Random.Range(1,101)<30)
        {
           itemId= StaticData.PickItemByWeight(possibles);
            supplyInfo = Singleton<DataBaseAccess>.Instance.AllMedis[itemId];

           itemWeight= StaticData.Weight(supplyInfo.itemLevel);
            amount = 1;
            r = Random.Range(1, 101);
            doubleChance = 5 + itemWeight/6;
            if (r < doubleChance)
            {
                amount = 2;
            }
            ans += "获得药物： " + supplyInfo.Name + " X" + amount + "\n";
            gd.GetItem(itemId, amount);
        }
        return ans;

    }
}
