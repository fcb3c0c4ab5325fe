/*
 * Shows a stack of short on-screen messages, each wrapped in a rich-text colour tag chosen by
 * WarningColor. Each call adds a line and schedules one removal three seconds later. Removals
 * always take the oldest line, so messages expire in the order they arrived. The box is hidden
 * once the list is empty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WarningMsgManager : MonoBehaviour
{
    /// <summary>
    /// 展示警告文本或者操作效果的框体
    /// </summary>
    public Text ShowBox;
    public Text ShowBoxVisual;

    private List<string> allStrings = new List<string>();

    public static WarningMsgManager Instance;

    protected void Awake()
    {
        // The most recently awoken instance becomes the global one.
        Instance = this;
        ShowBox.gameObject.SetActive(false);
    }

    public void ShowMsg(string Msg, WarningColor color = WarningColor.Red)
    {
        switch (color)
        {
            case WarningColor.Gold:
                Msg = StaticData.ColorGold_RichText + Msg + "</color>";

                break;
            case WarningColor.Recipe:
                Msg = StaticData.ColorGreen_RichText + Msg + "</color>";
                break;
            case WarningColor.white:
                Msg = "<color=white>" + Msg + "</color>";
                break;
            case WarningColor.blue:
                Msg = StaticData.ColorBlue_RichText + Msg + "</color>";
                break;
            // Red and any other unlisted colour add no tag, so the text keeps the label's own
            // colour.
            default:
                break;
        }
        allStrings.Add(Msg);
        ShowBox.gameObject.SetActive(true);
        ReShowString();
        // Every message gets its own delayed removal. Three messages sent in quick succession
        // disappear one by one about three seconds after each was added.
        Invoke("RemoveString", 3f);
    }
    //物理显示的内容根据allstring改变而改变
    private void ReShowString()
    {
        // Joins the lines with a newline between them and none after the last. The same text goes
        // to both labels.
        string aggreate = string.Empty;
        int index = 0;
        foreach (string s in allStrings)
        {
            aggreate += s;
            if (index != allStrings.Count - 1)
                aggreate += "\n";
            index++;
        }
        ShowBoxVisual.text = ShowBox.text = aggreate;
        if (aggreate.IsNullOrEmpty())
            ShowBox.gameObject.SetActive(false);
    }

    private void RemoveString()
    {
        // Removes the first entry, which is always the oldest message still shown.
        allStrings.RemoveAt(0);
        ReShowString();
    }

}
