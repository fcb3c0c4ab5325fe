/*
 * Plays the enemy figure's battle look. Init must run first: it caches the image, hides the
 * "Defense" child and registers for ChangeHealthBar. Execute then hears every health change, the
 * player's as well as the enemy's, but reacts only to the enemy's. Attack, defense and Reset work
 * like the player figure's, without a blade effect.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 战斗中敌人形象的表现：出招、防御、受伤时的红光与血迹，回合后复原。
/// </summary>
public class EnemyControl : MonoBase
{
    /// <summary>
    /// 血迹特效，由VFXManager订阅
    /// </summary>
    public static Action<Transform, VFXName> ShowBloodVFX;

    GameObject defenseMark;

    Image image;

    public override void Init()
    {
        base.Init();
        image = GetComponent<Image>();
        defenseMark = transform.Find("Defense").gameObject;
        defenseMark.SetActive(false);
        // Without this registration Execute never receives ChangeHealthBar, so hits show no flash
        // and no blood.
        RegisterEvent(EventCode.ChangeHealthBar);
    }

    public void AttackAnim()
    {
        defenseMark.SetActive(false);
        transform.DOPunchScale(new Vector3(0.15f, 0.15f, 0.15f), 0.4f, 10, 1);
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

    public override void Execute(string eventcode, object args)
    {
        switch (eventcode)
        {
            case (EventCode.ChangeHealthBar):
                // 敌人掉血时闪红并溅血
                if (!((HealthBarChangeArgs)args).isPlayer)
                {
                    // The tint jumps to red and tweens back to white over 0.5 s. The image ends
                    // white whatever tint it had before.
                    image.color = Color.red;
                    image.DOColor(Color.white, 0.5f);
                    ShowBloodVFX?.Invoke(transform, VFXName.Blood);
                }
                break;
        }
    }
}
