/*
 * Holds the day, item and location requirements for a plot segment and checks them against the
 * current game data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PlotTriggerCondition
{
    public int minDay;
    public List<string> necessaryItem;
    public List<WindowType> locations;
    public PlotTriggerCondition(int _minDay, List<string> _necessaryItem, List<WindowType> _necessrayLocations)
    {
        minDay = _minDay;
        necessaryItem = _necessaryItem;
        locations = _necessrayLocations;
    }

    /// <summary>
    /// 判断条件是不是满足了
    /// </summary>
    public bool MeetCondition()
    {
        GameData gameData = Singleton<GameManager>.Instance.GameData;
        // For example, with minDay 3 the check fails on day 2 and passes from day 3 on; an empty
        // item list then passes as well.
        if (gameData.CurrentDay < minDay)
            return false;
        for (int i = 0; i < necessaryItem.Count; i++)
        {
            if (!gameData.OwnedItems.ContainsKey(necessaryItem[i]))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// 判断与输入位置需求是否符合
    /// </summary>
    public bool isEventInTheLocation(WindowType location)
    {
        // A null or empty location list matches any location.
        if (locations == null || locations.Count==0)
            return true;
        return locations.Contains(location);
    }
}
