/*
 * Shared constants and helpers: colours and rich-text tags, daily costs, timing values,
 * streaming-asset paths, the level-to-weight table, a weighted random pick over a string-keyed
 * map, and the day-scaled choice of enemy id for encounters.
 */
using System.Collections.Generic;
using UnityEngine;

public static class StaticData
{
    public static Color Alpha0Color = new Color(1, 1, 1, 0);
    public static Color Alpha0Color_Red = new Color(1, 0, 0, 0);

    public static string ColorRed_RichText = "<color=#ff0000ff>";
    public static string ColorGold_RichText = "<color=#E7C127ff>";
    public static string ColorGreen_RichText = "<color=#1A9830ff>";
    public static string ColorBlue_RichText = "<color=#00BCBCff>";
    public static string EndColor_RichText = "</color>";

    public static Color defaultFontColor = new Color(0.2f, 0.2f, 0.2f, 1f);
    public const float TrainDuration = 1.5f;
    public const float UpdatePanelProgressBarTime = 1.5f;

    public const int hungerCostPerDay = 30;
    public const int tiliNeiliRecoverPerDay = 3;
    public const int healthRecoverPerDay = 15;

    public const int maxStrPoint = 4;
    public const int StrRecover = 2;

    /// <summary>
    /// Blue maps to 10, green to 40, purple to 2 and any other level to 100, so in PickItemByWeight
    /// a green entry is four times as likely as a blue one.
    /// </summary>
    public static int Weight(ItemLevel itemLevel)
    {
        switch (itemLevel)
        {
            case ItemLevel.blue:
                return 10;
            case ItemLevel.green:
                return 40;
            case ItemLevel.purple:
                return 2;
        }
        return 100;
    }
    public const float monsterDropRate = 0.5f;


    public static int TrainHungerCost=15;


    public static int blackSmithCostMoney = 30;

    public static float blackScreenFadingTime = 0.5f;

    public static float blackScreenNextDayDuration = 0.5f;
    public static float EndGameBlackSceneTime = 4;

    public static int mijiMax = 8;

    public static Color neiliColor = AllExtension.HexToColor("#7fa7fdff");
    public static Color tiliColor = AllExtension.HexToColor("#fde17fff");
    public static Color strColor = AllExtension.HexToColor("#F88512ff");

    public static string streamAssetFolder_PC = Application.streamingAssetsPath + "/";
    /// <summary>
    /// Android form of the streaming-assets path, read through a jar:file URL into the packaged
    /// assets.
    /// </summary>
    public static string streamAssetFolder_Android = "jar:file://" + Application.dataPath + "!assets/";
    public static string PickItemByWeight(Dictionary<string, int> possibleItems)
    {
        if (possibleItems == null || possibleItems.Count == 0)
        {
            return null;
        }
        // Both loops walk the same unchanged dictionary, so they see the entries in the same order
        // and the cumulative ranges line up with the total.
        int totalWeight = 0;
        foreach (KeyValuePair<string, int> item in possibleItems)
        {
            totalWeight += item.Value;
        }
        // r spans 1..total, as the upper bound passed is exclusive. With weights {A:40, B:10} A
        // wins on 1..40 and B on 41..50.
        int r = Random.Range(1, totalWeight + 1);
        int cumulativeWeight = 0;
        foreach (KeyValuePair<string, int> item in possibleItems)
        {
            // The >= test gives an r equal to a running total to the earlier entry, which yields
            // the ranges 1..40 and then 41..50.
            if (cumulativeWeight + item.Value >= r)
                return item.Key;
            else
            {
                cumulativeWeight += item.Value;
            }
        }
        // Reached only when no entry covers r, for example when every weight is zero and
        // Range(1,1) returns 1.
        Debug.LogError("Something Wrong happens");
        Debug.Log(possibleItems.Count + " 总物品\n" + totalWeight + " 总权重\n" + cumulativeWeight + "当前搜索到");
        return null;
    }
    public static int PickEnemyIndexByDay()
    {
        int day = Singleton<GameManager>.Instance.GameData.CurrentDay;
        // The base rises by one every three days and is clamped to 2..7. Day 5 gives 1, raised to
        // 2, so ids 1..3; day 12 gives 4, so ids 3..5; day 21 or later gives 7, so ids 6..8.
        int baseIndex = day / 3;
        baseIndex = Mathf.Clamp(baseIndex, 2, 7);
        // The upper bound is exclusive, so the pick is baseIndex-1, baseIndex or baseIndex+1.
        int enemyIndex = Random.Range(baseIndex - 1, baseIndex + 2);
        enemyIndex = Mathf.Clamp(enemyIndex, 1, 8);
        return enemyIndex;


    }

}
