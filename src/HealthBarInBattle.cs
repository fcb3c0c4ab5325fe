/*
 * Animates one side's battle health bar with two stacked images: fillBar moves first, and on a
 * loss readyToReduceBar trails behind, briefly showing the lost chunk. Init must run before any
 * other call, because it finds the images and text by child name and subscribes to
 * ChangeHealthBar. Execute skips events for the other side, then compares the new ratio with
 * fillBar's current fill to choose the add or reduce animation.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HealthBarInBattle : MonoBase
{
    Image readyToReduceBar;

    Image fillBar;

    Text value;

    Coroutine barAnimCoroutine;

    Tween readyToReduceTween;

    Tween valueReduceTween;

    [SerializeField] bool isPlayer;

    public override void Init()
    {
        base.Init();
        readyToReduceBar = transform.Find("HealthReadyToFill").GetComponent<Image>();
        fillBar = transform.Find("HealthFill").GetComponent<Image>();
        value = transform.Find("Value").GetComponent<Text>();

        RegisterEvent(EventCode.ChangeHealthBar);
    }

    public void InitPanel(int maxHealth, int currentHealth)
    {
        value.text = currentHealth + "/" + maxHealth;
        // Health is cast to float before dividing, so 30 of 120 gives 0.25 rather than 0.
        float ratio = (float)currentHealth / maxHealth;
        readyToReduceBar.fillAmount = fillBar.fillAmount = ratio;
    }

    public void InitPanel(int maxHealth)
    {
        value.text = maxHealth + "/" + maxHealth;
        float ratio = (float)maxHealth / maxHealth;
        readyToReduceBar.fillAmount = fillBar.fillAmount = ratio;
    }

    public void ReduceHealthAnim(int currentHealth, int maxHealth, Action action = null)
    {
        float ratio = (float)currentHealth / maxHealth;
        value.text = currentHealth + "/" + maxHealth;
        // Stopping the old coroutine and killing its trailing tween without completing it drops a
        // superseded callback that has not run yet, and the trailing bar restarts from wherever it
        // stopped.
        if (barAnimCoroutine != null)
        {
            StopCoroutine(barAnimCoroutine);
        }
        if(readyToReduceTween != null)
        {
            readyToReduceTween.Kill(false);
        }
        barAnimCoroutine = StartCoroutine(barReduceAnimCo(ratio, action));
    }

    /// <summary>
    /// Both bars grow together, and the callback runs at once rather than after the 0.5 s tween. A
    /// pending reduce is stopped, so its trailing bar does not drop back to the older value.
    /// </summary>
    public void AddHealthAnim(int currentHealth, int maxHealth, Action action = null)
    {
        float ratio = (float)currentHealth / maxHealth;
        value.text = currentHealth + "/" + maxHealth;
        if (barAnimCoroutine != null)
        {
            StopCoroutine(barAnimCoroutine);
        }
        fillBar.DOFillAmount(ratio, 0.5f);
        readyToReduceBar.DOFillAmount(ratio, 0.5f);
        if (action != null)
        {
            action();
        }
    }

    /// <summary>
    /// fillBar drops over 0.5 s; the trailing bar starts at 1.5 s and drops over 0.5 s; the
    /// callback runs at 2 s, once both bars show the target.
    /// </summary>
    IEnumerator barReduceAnimCo(float targetRatio, Action FinishAct)
    {
        fillBar.DOFillAmount(targetRatio, 0.5f);
        yield return new WaitForSeconds(1.5f);
        readyToReduceTween = readyToReduceBar.DOFillAmount(targetRatio, 0.5f);
        yield return new WaitForSeconds(0.5f);
        if(FinishAct != null)
        {
            FinishAct();
        }
    }

    public override void Execute(string eventcode, object args)
    {
        switch (eventcode)
        {
            case (EventCode.ChangeHealthBar):
                HealthBarChangeArgs a = (HealthBarChangeArgs)args;
                if (a.isPlayer == isPlayer)
                {
                    // An equal or lower ratio takes the reduce path, so an unchanged value still
                    // waits the full 2 s before its callback.
                    if ((float)a.currentHealth / a.maxHealth > fillBar.fillAmount)
                    {
                        AddHealthAnim(a.currentHealth, a.maxHealth, a.finishAnimAct);
                    }
                    else
                    {
                        ReduceHealthAnim(a.currentHealth, a.maxHealth, a.finishAnimAct);
                    }
                }
                break;
        }
    }
}
