/*
 * Tracks status effects as a map from StatType to a stack count that also serves as the remaining
 * turns. AddStat and LostStat adjust counts, OnTurnOver ticks every entry down by one and fires
 * the poison damage callback, and the UI reads the stats dictionary directly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class EntityStat
{
    public Dictionary<StatType,int> stats = new Dictionary<StatType, int>();
    /// <summary>
    /// Invoked by OnTurnOver with the poison stack count taken before this turn's decrement, so it
    /// must be assigned whenever Poisoned can be present at turn end.
    /// </summary>
    public Action<int> takePoisonDmgAct;
    public void AddStat(StatType thisState,int stack=0)
    {
        if (stats.ContainsKey(thisState))
        {
            stats[thisState] += stack;
        }
        else
        {
            stats.Add(thisState,stack);
        }
    }
    public void LostStat(StatType thisState,int stack=0)
    {
        if (stats.ContainsKey(thisState))
        {
            stats[thisState] -=  stack;
            // The entry is removed only when the count lands on exactly zero.
            if (stats[thisState] == 0)
            {
                stats.Remove(thisState);
            }
        }
        else
        {
            Debug.LogError("该状态不存在");
        }
    }

    public void ClearAllStats()
    {
        stats.Clear();
    }
    public void OnTurnOver(Action action =null)
    {
        // With no stats the method returns early, and the optional action is not invoked either.
        if (stats.Count <= 0)
        {
            return;
        }
        // Works on a copy because changing stats while enumerating it would throw; e.g.
        // {Poisoned:3, Shield:1} deals 3 poison damage and becomes {Poisoned:2}.
        Dictionary<StatType,int> tmpStats = new Dictionary<StatType, int>();
        foreach (var stat in stats)
        {
            tmpStats.Add(stat.Key,stat.Value);
        }
        foreach (KeyValuePair<StatType,int> kv in stats )
        {
            if (kv.Key == StatType.Poisoned)
            {
                takePoisonDmgAct(tmpStats[kv.Key]);
            }
            tmpStats[kv.Key]--;
            if (tmpStats[kv.Key]<=0)
            {
                tmpStats.Remove(kv.Key);
            }
        }
        stats = tmpStats;
        if (action!=null)
        {
            action();
        }
    }

    public void RemoveStat(StatType thisStat)
    {
        if (stats.ContainsKey(thisStat))
        {
            stats.Remove(thisStat);
        }
        else
        {
            Debug.LogWarning("no such stat");
        }
    }
}
