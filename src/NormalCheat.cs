/*
 * Debug controls that call straight into GameManager, DataBaseAccess, EventManager and the plot
 * system to change game state. They can grant items, recipes, cards and stats, jump to a day or
 * force a loss.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.SceneManagement;

public class NormalCheat : MonoBehaviour
{
    [EnumToggleButtons]
    public StatType stat;

    public UnityEngine.UI.InputField dayInput;
    public UnityEngine.UI.InputField itemInput;

    public void PlotTest()
    {
        // The args carry only a fixed talk ID, and ChosableFinishAction stays empty.
        StartTalkArgs args = new StartTalkArgs();
        args.talkID = TalkID.第一章主角苏醒;
        EventManager.Instance.OnSendEvent(EventCode.StartPlotTalk, args);

    }

    public void AddAllMiji()
    {
        foreach (var kv in DataBaseAccess.Instance.AllMiji)
        {
            GameManager.Instance.GameData.GetItem(kv.Key, 1, true);
        }
    }

    [Button("增加状态")]
    public void AddBuff()
    {
        Debug.Log("添加buff");

        // Adds 3 of the stat chosen with the toggle buttons.
        GameManager.Instance.GameData.GetStat(stat, 3);
    }
    public void JumpDay()
    {
        // int.Parse throws FormatException on empty or non-numeric input, so the day stays
        // unchanged. After a successful change, TryRunPlot is called with no window.
        GameManager.Instance.GameData.CurrentDay = int.Parse(dayInput.text);
        PlotSystem.Instance.TryRunPlot(WindowType.NULL, null);
    }

    public void GetItem()
    {

        GameManager.Instance.GameData.GetItem(itemInput.text, 1, true);
    }

    public void OpenAll()
    {
        // Uses the first BaseScene found, and with none in the scene the call below throws
        // NullReferenceException.
        var scene = GameObject.FindObjectOfType<BaseScene>();

        scene.OpenAll();
    }

    public void GetAllRecipes()
    {
        foreach (var kv in DataBaseAccess.Instance.AllFood)
        {
            // White-level items get no recipe.
            if (kv.Value.itemLevel != ItemLevel.white)
                GameManager.Instance.GameData.AddRecipe(kv.Key);
        }

        foreach (var kv in DataBaseAccess.Instance.AllMedis)
        {
            if (kv.Value.itemLevel != ItemLevel.white)
                GameManager.Instance.GameData.AddRecipe(kv.Key);
        }
    }

    public void GetAllItems()
    {
        foreach (var kv in DataBaseAccess.Instance.AllFood)
        {
            GameManager.Instance.GameData.GetItem(kv.Key, 1, true);
        }

        foreach (var kv in DataBaseAccess.Instance.AllMedis)
        {

            GameManager.Instance.GameData.GetItem(kv.Key, 1, true);
        }
    }

    public void LoseGame()
    {
        GameManager.Instance.GameLose();
    }


}
