/*
 * Holds one save as plain serializable fields that JsonUtility can write and read: twelve ints for
 * the scalar values, and lists for the collections, with enum keys and values stored as ints.
 * Every list starts empty, so SaveLoadManager can Add to it straight after construction.
 */
using System.Collections.Generic;

/// <summary>
/// The save file's contents, read back by GameData.LoadData. Enums are stored as ints.
/// </summary>
[System.Serializable]
public class SavedData
{
    public int health;
    public int maxHealth;
    public int hunger;
    public int maxHunger;
    public int money;
    public int neiLi;
    public int tiLi;
    public int maxNeili;
    public int maxTili;
    public int currentDay;
    public int currentAction;
    public int mainPlotCurrentSeg;

    public List<string> acquiredRecipe = new List<string>();
    public List<string> learnedMiji = new List<string>();
    public List<IntIDandNum> entityState = new List<IntIDandNum>();
    public List<IntIDandNum> baseCards = new List<IntIDandNum>();
    public List<ItemIDAndNum> ownedItems = new List<ItemIDAndNum>();
    public List<int> unlockedButtons = new List<int>();
    public List<IntIDandNum> currentSegInSeriesPlot = new List<IntIDandNum>();
    public List<int> finshedPlot = new List<int>();
}
