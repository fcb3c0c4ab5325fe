/*
 * Drives the player figure's battle look. Init must run first to find and hide the "Defense"
 * child. An attack hides that mark, punches the scale and raises the blade effect for any
 * subscriber; a defense shows the mark; Reset hides it and sets the scale back to one.
 */
using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 战斗中玩家角色的表现：出招时的冲击与刀光，防御时的架势，回合后复原。
/// </summary>
public class CharacterControl : MonoBehaviour
{
    /// <summary>
    /// 刀光特效，由VFXManager订阅
    /// </summary>
    public static Action<Transform, VFXName> ShowBladeVFX;

    GameObject defenseMark;

    public void Init()
    {
        defenseMark = transform.Find("Defense").gameObject;
        defenseMark.SetActive(false);
    }

    public void AttackAnim()
    {
        defenseMark.SetActive(false);
        // A punch of 0.15 on each axis for 0.4 s, with 10 vibrations and elasticity 1. A punch
        // tween ends at the scale it started from.
        transform.DOPunchScale(new Vector3(0.15f, 0.15f, 0.15f), 0.4f, 10, 1);
        ShowBladeVFX?.Invoke(transform, VFXName.Blade);
    }

    public void DefenseAnim()
    {
        defenseMark.SetActive(true);
    }

    public void Reset()
    {
        defenseMark.SetActive(false);
        transform.localScale = Vector3.one;
    }
}
