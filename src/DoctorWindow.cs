/*
 * Adds the green, blue and purple medicines from the database to the shop's weighted pool after
 * the base setup, each weighted by StaticData.Weight for its level.
 */
using UnityEngine;


public class DoctorWindow : ShopWindowBase
{

    public override void InitPossibleItem()
    {
        base.InitPossibleItem();
        foreach (var med in DataBaseAccess.Instance.AllMedis)
        {
            SupplyInfo tmp = med.Value;
            if (tmp.itemLevel == ItemLevel.green || tmp.itemLevel == ItemLevel.blue || tmp.itemLevel == ItemLevel.purple)
            {
                // 没有灰品和橙品
                allPossibleItems.Add(tmp, StaticData.Weight(tmp.itemLevel));
            }
        }
    }
}
