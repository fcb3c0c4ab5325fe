/*
 * Card view that holds an integer value along with lists of self buffs, enemy debuffs and special
 * behaviours. ShowValue sets the number directly. ChangeValue applies a change, clamps at zero and
 * flashes green or red before fading back to black.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SingleBaseCard : SingleCard
{
    [SerializeField]
    private Text valueText;

    private int value;

    public List<StatAndStack> selfBuff = new List<StatAndStack>();

    public List<StatAndStack> enemyDebuff = new List<StatAndStack>();
    public List<CardSpecial> cardSpecial = new List<CardSpecial>();

    public int Value
    {
        get
        {
            return value;
        }

        set
        {
            this.value = value;
        }
    }

    /// <summary>
    /// 展示数值
    /// </summary>
    /// <param name="value"></param>
    public void ShowValue(int value)
    {
        this.value = value;
        valueText.text = value.ToString();
        // Points the base SingleCard text reference at this card's value label.
        thisText = this.valueText;
    }

    /// <summary>
    /// 改变数值（锻造）
    /// </summary>
    /// <param name="changedValue">增加变量</param>
    public void ChangeValue(int changedValue)
    {
        this.value += changedValue;
        // Values never go below zero. For example, 1 with a change of -3 becomes -2, which is
        // clamped to 0.
        if (value < 0)
        {
            value = 0;
        }
        valueText.text = value.ToString();
        // Any change that is not positive, including zero, flashes red.
        valueText.color = changedValue > 0 ? Color.green : Color.red;
        valueText.DOColor(Color.black, 0.6f).SetEase(Ease.Linear);
    }

    /// <summary>
    /// 清除额外效果包括Buff和特殊行为
    /// </summary>
    public void ClearExtra()
    {
        selfBuff.Clear();
        enemyDebuff.Clear();
        cardSpecial.Clear();
    }
}
