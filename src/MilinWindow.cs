using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Forest exploration: money, one or two white food or medicine materials, and a small chance of a
/// miji.
/// </summary>
public class MilinWindow : ExploreWindow
{
    public override string CalculateRewardStuff()
    {
        string ans = RewardMoney();
        ans += RewardMaterial();
        // Rarer than on the back mountain: with 2 held, rolls 1..3 pass, so 3%.
        if (Random.Range(1, 101) < 6 - gd.OwnedMiji.Count - gd.LearnedMiji.Count)
        {
            ans += RewardMiJi();
        }
        return ans;
    }

    /// <summary>
    /// Picks a white material by weight, X1 or X2; half the time a second, different one.
    /// </summary>
    private string RewardMaterial()
    {
        Dictionary<string, int> possibles = new Dictionary<string, int>();
        foreach (SupplyInfo item in DataBaseAccess.Instance.AllFood.Values.Concat(DataBaseAccess.Instance.AllMedis.Values))
        {
            if (item.itemLevel == ItemLevel.white)
            {
                possibles.Add(item.ID, StaticData.Weight(item.itemLevel));
            }
        }
        string ans = string.Empty;
        int kinds = Random.Range(1, 3);
        for (int i = 0; i < kinds; i++)
        {
            string id = StaticData.PickItemByWeight(possibles);
            possibles.Remove(id);
            int num = Random.Range(1, 101) < 30 ? 2 : 1;
            gd.GetItem(id, num);
            ans += "获得材料： " + DataBaseAccess.Instance.AllItems[id].Name + " X" + num + "\n";
        }
        return ans;
    }
}
