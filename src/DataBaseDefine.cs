/*
 * Serializable item records: ItemBase holds the ID, name, type and level shared by items, and
 * SupplyInfo adds recovery, bonus, price, crafting and status fields for supplies.
 */
using System.Collections.Generic;
using UnityEngine;
[System.Serializable]
public class SupplyInfo:ItemBase
{
    public int hungerRecover;
    public int healthRecover;
    public int maxNeiliBonus;
    public int maxTiliBonus;

    public int neiliRecovery;
    public int tiliRecovery;

    public int maxHealthBonus;
    public int maxhungerBonus;

    /// <summary>
    /// Defaults to false, so a supply counts as usable in combat only when its data sets the flag.
    /// </summary>
    public bool availableInCombat = false;
    public int price;
    public bool special;
    public List<string> craftingMat;
    public List<StatAndStack> statAndStack;
    public List<int> removeStat;
}
[System.Serializable]
public class ItemBase
{
    public string ID;
    public string Name;
    public string description;
    public ItemType type;
    public bool plotLoot;
    public ItemLevel itemLevel;
}
