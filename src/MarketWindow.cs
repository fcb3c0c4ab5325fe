using UnityEngine;

/// <summary>
/// Market stock: the white-level food and medicine, the plain materials, weighted by level.
/// </summary>
public class MarketWindow : ShopWindowBase
{
    public override void InitPossibleItem()
    {
        base.InitPossibleItem();
        foreach (var item in DataBaseAccess.Instance.AllFood)
        {
            if (item.Value.itemLevel == ItemLevel.white)
            {
                allPossibleItems.Add(item.Value, StaticData.Weight(item.Value.itemLevel));
            }
        }
        foreach (var item in DataBaseAccess.Instance.AllMedis)
        {
            if (item.Value.itemLevel == ItemLevel.white)
            {
                allPossibleItems.Add(item.Value, StaticData.Weight(item.Value.itemLevel));
            }
        }
    }
}
