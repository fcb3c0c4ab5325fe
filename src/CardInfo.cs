using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loaded by JsonUtility from Card_Data.json, so public field names must match the JSON keys. A
/// field with no matching key keeps its default value.
/// </summary>
[System.Serializable]
public class CardInfo : ItemBase
{
    /// <summary>
    /// 技能文字描述
    /// </summary>
    public string cardAtrDes;


    /// <summary>
    /// 被动提高自身的攻击力，可以正值也可以负值。
    /// </summary>
    public int BoostSelfAtk;
    /// <summary>
    /// 被动提高自身的防御力，可以正值也可以负值。
    /// </summary>
    public int BoostSelfDef;

    /// <summary>
    /// 被动降低敌人的防御力，可以负值也可以正值
    /// </summary>
    public int ReduceEnemyDef;
    /// <summary>
    /// 被动降低敌人的攻击力，可以负值也可以正值
    /// </summary>
    public int ReduceEnemyAtk;

    /// <summary>
    /// 消耗的体力
    /// </summary>
    public int costTili;

    /// <summary>
    /// 消耗的内力
    /// </summary>
    public int costNeiLi;



    public List<StatAndStack> selfBuff;
    public List<StatAndStack> enemyDebuff;

    public CardSpecial cardSpecial;
}
