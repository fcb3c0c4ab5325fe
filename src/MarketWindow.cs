using System.Linq;
using UnityEngine;

/// <summary>
/// Market stock: the white-level food and medicine, the plain materials, weighted by level.
/// </summary>
public class MarketWindow : ShopWindowBase
{
    public override void InitPossibleItem()
    {
        base.InitPossibleItem();
        foreach (SupplyInfo item in DataBaseAccess.Instance.AllFood.Values.Concat(DataBaseAccess.Instance.AllMedis.Values))
        {
            if (item.itemLevel == ItemLevel.white)
            {
                allPossibleItems.Add(item, StaticData.Weight(item.itemLevel));
            }
        }
    }
}
