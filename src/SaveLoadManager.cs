/*
 * Serializes the GameManager's GameData into one pretty-printed JSON file with a fixed name under
 * Application.persistentDataPath, and reads that file back through GameData.LoadData. SaveData
 * copies the scalar values directly and copies the two string lists into new lists. It flattens
 * each dictionary and enum collection into int-keyed lists, because SavedData stores enums as
 * ints. LoadData needs the file to exist, and SaveDataExisted tests that same path.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Writes the game data to a JSON save under Application.persistentDataPath and reads it back.
/// </summary>
public class SaveLoadManager : MonoBehaviour
{
    private const string saveFileName = "SaveData.json";

    private string SavePath
    {
        get
        {
            return Path.Combine(Application.persistentDataPath, saveFileName);
        }
    }

    public bool SaveDataExisted()
    {
        return File.Exists(SavePath);
    }

    public void SaveData()
    {
        GameData gd = Singleton<GameManager>.Instance.GameData;
        SavedData data = new SavedData
        {
            health = gd.Health,
            maxHealth = gd.MaxHealth,
            hunger = gd.Hunger,
            maxHunger = gd.MaxHunger,
            money = gd.Money,
            neiLi = gd.Neili,
            tiLi = gd.Tili,
            maxNeili = gd.MaxNeili,
            maxTili = gd.MaxTili,
            currentDay = gd.CurrentDay,
            currentAction = gd.CurrentAction,
            mainPlotCurrentSeg = gd.MainPlotCurrentSeg,
            acquiredRecipe = new List<string>(gd.AcquiredRecipe),
            learnedMiji = new List<string>(gd.LearnedMiji)
        };
        // Each stat entry becomes one id/number pair with its StatType key cast to int, and
        // entries are added in the dictionary's enumeration order.
        foreach (KeyValuePair<StatType, int> stat in gd.Stats.stats)
        {
            data.entityState.Add(new IntIDandNum { id = (int)stat.Key, numbers = stat.Value });
        }
        foreach (BaseCard card in gd.BaseCards)
        {
            // Only each base card's type, as an int, and its value are written, so any other state
            // a card holds is not saved.
            data.baseCards.Add(new IntIDandNum { id = (int)card.cardType, numbers = card.value });
        }
        foreach (KeyValuePair<string, int> item in gd.OwnedItems)
        {
            data.ownedItems.Add(new ItemIDAndNum { id = item.Key, numbers = item.Value });
        }
        foreach (WindowType window in gd.UnlockedButtons)
        {
            data.unlockedButtons.Add((int)window);
        }
        foreach (KeyValuePair<PlotName, int> plot in gd.CurrentSegInSeriesPlot)
        {
            data.currentSegInSeriesPlot.Add(new IntIDandNum { id = (int)plot.Key, numbers = plot.Value });
        }
        foreach (PlotName plot in gd.FinishedPlot)
        {
            data.finshedPlot.Add((int)plot);
        }
        // WriteAllText replaces any earlier save in a single call, and the true argument to ToJson
        // turns on indented output.
        File.WriteAllText(SavePath, JsonUtility.ToJson(data, true));
        Debug.Log("存档完成 " + SavePath);
    }

    public void LoadData()
    {
        // File.ReadAllText throws FileNotFoundException when there is no save yet.
        SavedData data = JsonUtility.FromJson<SavedData>(File.ReadAllText(SavePath));
        Singleton<GameManager>.Instance.GameData.LoadData(data);
    }
}
