/*
 * Shows up to six status-effect icons for either the player or an enemy, chosen by the serialized
 * isPlayer flag. Each instance subscribes to the static OnUpdateStat event in Init, and a raise of
 * it reaches every subscribed panel, which skips updates meant for the other side. UpdateStat
 * fills slots in the dictionary's enumeration order and hides the rest.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StatUI : MonoBehaviour
{
    public static Action<EntityStat,bool> OnUpdateStat;
    [SerializeField]
    private bool isPlayer;
    private int maxImageNumbers = 6;
    private Image[] statImages;
    private ToolTipSetting[] toolTips;
    private Text[] stackValues;
    public void Init()
    {
        statImages = new Image[maxImageNumbers];
        stackValues = new Text[maxImageNumbers];
        toolTips = new ToolTipSetting[maxImageNumbers];
        // Replaces the array above with every child Image, inactive ones included; stackValues and
        // toolTips stay six long, so no more than six Images may be found.
        statImages = GetComponentsInChildren<Image>(true);
        for (int i = 0; i < statImages.Length; i++)
        {
            statImages[i].gameObject.SetActive(false);
            stackValues[i] = statImages[i].GetComponentInChildren<Text>();
            toolTips[i] = statImages[i].GetComponent<ToolTipSetting>();
            // Copies the loop variable so each click handler keeps its own slot index.
            int index = i;
            statImages[i].GetComponent<EventTriggerScriptable>().SetClickAction(()=>{ UpdateTip(index);});
        }
        OnUpdateStat += UpdateStat;
    }

    public void UpdateStat(EntityStat stat,bool isPlayer)
    {
        if (isPlayer!=this.isPlayer)
        {
            return;
        }
        int i = 0;
        // Expects at most six stats; each one fills the next slot, using the sprite whose index
        // equals its StatType value.
        foreach (KeyValuePair<StatType,int> item in stat.stats)
        {
            if (!statImages[i].gameObject.activeSelf)
            {
                statImages[i].gameObject.SetActive(true);
            }
            statImages[i].sprite = SpriteManager.Instance.statImages[(int)item.Key];
            stackValues[i].text = item.Value.ToString();
            // Shield omits the colored stack count after its name, but every stat still gets a
            // second line showing its count as remaining turns.
            string stackChangeColorValue = item.Key == StatType.Shield
                ? string.Empty
                : StaticData.ColorBlue_RichText+ item.Value + StaticData.EndColor_RichText;
            
            
            toolTips[i].SetTip(Const.allStatsName[(int)item.Key] +stackChangeColorValue + "</size>\n<size=18>剩余"
                               + StaticData.ColorBlue_RichText + item.Value + StaticData.EndColor_RichText + "回合</size>");
            i++;
        }

        for (int j = i;j<maxImageNumbers;j++)
        {
            if (statImages[j].gameObject.activeSelf)
            {
                statImages[j].gameObject.SetActive(false);
            }
        }
    }

    private void UpdateTip(int index)
    {
        toolTips[index].UpdateTip(false);
    }

    private void OnDestroy()
    {
        OnUpdateStat -= UpdateStat;
    }

}
