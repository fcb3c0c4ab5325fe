/*
 * Loads item, card, special-item and plot-dialogue tables from JSON files under GameManager's data
 * path and serves lookups by ID. Init creates the shared allItems table and starts four
 * coroutines. Each coroutine polls its WWW request once per frame, parses the text with
 * JsonUtility and fills its own dictionary, and the three item loaders also add every entry to
 * allItems. Lookups made before a loader finishes see empty or partial tables.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DataBaseAccess : Singleton<DataBaseAccess>
{
    /// <summary>
    /// Shared by the supply, card and special-item loaders, so an ID must be unique across all
    /// three files. A repeated ID makes Add throw, which ends that loader with the rest of its file
    /// unloaded.
    /// </summary>
    private Dictionary<string, ItemBase> allItems;
    [SerializeField]
    private Dictionary<string, SupplyInfo> allMedis;
    private Dictionary<string, SupplyInfo> allFood;
    private Dictionary<string, CardInfo> allMiji;
    private Dictionary<string, SpecialInfo> allSepcialItems;
    public Dictionary<string, Dialogue> plotDialogs = new Dictionary<string, Dialogue>();
    public Dictionary<string, ItemBase> AllItems
    {
        get
        {
            return allItems;
        }
    }

    public override void Init()
    {
        allItems = new Dictionary<string, ItemBase>();
        // StartCoroutine runs each loader up to its first yield at once, so every table exists
        // before Init returns. Their contents arrive in whatever order the files finish.
        StartCoroutine(LoadSupply());
        StartCoroutine(LoadCard());
        StartCoroutine(LoadSpecialItem());
        StartCoroutine(LoadPlotDialog());
    }

    IEnumerator LoadPlotDialog()
    {
        plotDialogs = new Dictionary<string, Dialogue>();

        string filePath = GameManager.Instance.dataPathHead + "DialogEvent.json";

        WWW wwwfile = new WWW(filePath);

        while (!wwwfile.isDone)
        {
            yield return null;
        }

        string dataAsJson = wwwfile.text;

        DialogEvent loadedData = JsonUtility.FromJson<DialogEvent>(dataAsJson);

        // A failed parse, or a file without the dialogE array, logs an error and leaves
        // plotDialogs empty.
        if (loadedData == null || loadedData.dialogE == null)
        {
            Debug.LogError("Dialog Database Loaded Fail");
            yield break;
        }

        foreach (Dialogue dialog in loadedData.dialogE)
        {
            plotDialogs.Add(dialog.ID, dialog);
        }
        Debug.Log("读取对话" + plotDialogs.Count);
    }

    public Dictionary<string, SupplyInfo> AllMedis
    {
        get
        {
            return allMedis;
        }
    }

    public Dictionary<string, SupplyInfo> AllFood
    {
        get
        {
            return allFood;
        }
    }

    public Dictionary<string, CardInfo> AllMiji
    {
        get
        {
            return allMiji;
        }
    }

    IEnumerator LoadSupply()
    {
        allMedis = new Dictionary<string, SupplyInfo>();
        allFood = new Dictionary<string, SupplyInfo>();

        string filePath = GameManager.Instance.dataPathHead + "Supply_Data.json";

        WWW wwwfile = new WWW(filePath);

        while (!wwwfile.isDone)
        {
            yield return null;
        }

        string dataAsJson = wwwfile.text;

        SuppliesFormat loadedData = JsonUtility.FromJson<SuppliesFormat>(dataAsJson);

        if (loadedData == null || loadedData.items == null)
        {
            Debug.LogError("Item Database Loaded Fail");
            yield break;
        }

        for (int i = 0; i < loadedData.items.Length; i++)
        {
            // Items typed Medicine or Food also get an entry in their own table, while any other
            // type lands only in allItems, where GetSupply later rejects it.
            if (loadedData.items[i].type == ItemType.Medicine)
            {
                allMedis.Add(loadedData.items[i].ID, loadedData.items[i]);
            }
            else if (loadedData.items[i].type == ItemType.Food)
            {
                allFood.Add(loadedData.items[i].ID, loadedData.items[i]);
            }
            allItems.Add(loadedData.items[i].ID, loadedData.items[i]);
        }

        Debug.Log("Item database has been load, total items: " + allItems.Count + " \nFood: " + allFood.Count + "\tMedi: " + allMedis.Count);

    }

    /// <summary>
    /// 用于拿补给物品
    /// </summary>
    /// <param name="ID"></param>
    /// <returns></returns>
    public SupplyInfo GetSupply(string ID)
    {
        // Indexes allItems directly, so an ID absent from every loaded file throws
        // KeyNotFoundException instead of returning null. The item's type picks the table: a Food
        // item comes from allFood, while a card ID reaches the default branch, logs an error and
        // returns null.
        switch (allItems[ID].type)
        {

            case ItemType.Medicine:
                return allMedis.ContainsKey(ID) ? allMedis[ID] : null;
            case ItemType.Food:
                return allFood.ContainsKey(ID) ? allFood[ID] : null;
            default:
                Debug.LogError("Not a supply");
                return null;



        }


    }



    /// <summary>
    /// 获取当前的所有的药物数量
    /// </summary>
    /// <returns></returns>
    public int GetAllIteMedicineCount()
    {
        // Counts only entries typed Medicine that LoadSupply has added so far.
        return allMedis.Count;
    }

    IEnumerator LoadCard()
    {
        allMiji = new Dictionary<string, CardInfo>();

        string filePath = GameManager.Instance.dataPathHead + "Card_Data.json";

        WWW wwwfile = new WWW(filePath);

        while (!wwwfile.isDone)
        {
            yield return null;
        }

        string dataAsJson = wwwfile.text;

        CardFormat loadedData = JsonUtility.FromJson<CardFormat>(dataAsJson);

        if (loadedData == null || loadedData.cards == null)
        {
            Debug.LogError("Card Database Loaded Fail");
            yield break;
        }

        for (int i = 0; i < loadedData.cards.Length; i++)
        {

            // A card ID that repeats within Card_Data.json throws from this first Add, before the
            // card reaches allItems.
            allMiji.Add(loadedData.cards[i].ID, loadedData.cards[i]);
            allItems.Add(loadedData.cards[i].ID, loadedData.cards[i]);
        }


        Debug.Log("Cards database has been load, total cards: " + allMiji.Count);

    }

    public CardInfo GetCard(string ID)
    {
        // Unknown IDs return null, and so do IDs that belong to supplies or special items.
        return allMiji.ContainsKey(ID) ? allMiji[ID] : null;
    }

    public Dictionary<string, SpecialInfo> AllSepcialItems
    {
        get
        {
            return allSepcialItems;
        }
    }

    IEnumerator LoadSpecialItem()
    {
        allSepcialItems = new Dictionary<string, SpecialInfo>();

        string filePath = GameManager.Instance.dataPathHead + "SpecialItem_Data.json";

        WWW wwwfile = new WWW(filePath);

        while (!wwwfile.isDone)
        {
            yield return null;
        }

        string dataAsJson = wwwfile.text;

        SpecialFormat loadedData = JsonUtility.FromJson<SpecialFormat>(dataAsJson);

        if (loadedData == null || loadedData.items == null)
        {
            Debug.LogError("Speical Item Database Loaded Fail");
            yield break;
        }

        for (int i = 0; i < loadedData.items.Length; i++)
        {

            allSepcialItems.Add(loadedData.items[i].ID, loadedData.items[i]);
            allItems.Add(loadedData.items[i].ID, loadedData.items[i]);
        }


        Debug.Log("Speical Item database has been load, total cards: " + allSepcialItems.Count);

    }

    public SpecialInfo GetSpeicalItem(string ID)
    {
        return allSepcialItems.ContainsKey(ID) ? allSepcialItems[ID] : null;
    }

    public Dialogue GetPlotTalk(string talkID)
    {
        // Unlike the other getters, this indexes directly, so an unknown talk ID throws
        // KeyNotFoundException rather than returning null.
        return plotDialogs[talkID];
    }
}
