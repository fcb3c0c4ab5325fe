/*
 * Adds every green or blue food to the shop's weighted candidate list after the base setup,
 * weighted by StaticData.Weight as 40 for green and 10 for blue.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BarWindow : ShopWindowBase
{
    public override void InitPossibleItem()
    {
        base.InitPossibleItem();
        foreach (KeyValuePair<string, SupplyInfo> item in Singleton<DataBaseAccess>.Instance.AllFood)
        {
            SupplyInfo cur = item.Value;
            if (cur.itemLevel == ItemLevel.green || cur.itemLevel == ItemLevel.blue)
            {
                allPossibleItems.Add(cur, StaticData.Weight(item.Value.itemLevel));
            }
        }
    }
}
