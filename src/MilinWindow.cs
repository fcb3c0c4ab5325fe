using System.Collections.Generic;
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
    public string RewardMaterial()
    {
        Dictionary<string, int> possibles = new Dictionary<string, int>();
        foreach (var item in DataBaseAccess.Instance.AllFood)
        {
            if (item.Value.itemLevel == ItemLevel.white)
                possibles.Add(item.Key, StaticData.Weight(item.Value.itemLevel));
        }
        foreach (var item in DataBaseAccess.Instance.AllMedis)
        {
            if (item.Value.itemLevel == ItemLevel.white)
                possibles.Add(item.Key, StaticData.Weight(item.Value.itemLevel));
        }
        string ans = string.Empty;
        for (int i = 0; i < 2 && possibles.Count > 0; i++)
        {
            if (i == 1 && Random.Range(0, 2) == 0)
            {
                break;
            }
            string id = StaticData.PickItemByWeight(possibles);
            possibles.Remove(id);
            int num = Random.Range(1, 101) < 30 ? 2 : 1;
            gd.GetItem(id, num);
            ans += "获得材料： " + DataBaseAccess.Instance.AllItems[id].Name + " X" + num + "\n";
        }
        return ans;
    }
}
