/*
 * Keeps the top HUD in sync with GameData: health, hunger, inner energy, stamina, money, action
 * points, day and the player's status icons. Init finds the child widgets, seeds value caches from
 * GameData, registers for events and draws the starting state. Afterwards Execute maps each update
 * event to a refresh method, most of which tween the shown number from its previous value and
 * flash green or red for a rise or fall. It also routes window open and close clicks, letting a
 * plot run before a window is first opened.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class TopMostPropertyPanel : MonoBase
{
    private Image barFillHunger,barFillHealth;
    private Text hungerValue, healthValue,neiliValue,tiliValue,moneyValue,time,actionValue;
    /// <summary>
    /// Last displayed values; animated refreshes count from these and overwrite them when their
    /// tween completes.
    /// </summary>
    private int hungerCache,healthCache,neiliCache,tiliCache;
    private StatUI charStat;
    private GameData gd;
    public override void Init()
    {
        barFillHealth = transform.Find("Health/BarBG/BarFill").GetComponent<Image>();
        barFillHunger = transform.Find("Hunger/BarBG/BarFill").GetComponent<Image>();
        healthValue = transform.Find("Health/Value").GetComponent<Text>();
        hungerValue = transform.Find("Hunger/Value").GetComponent<Text>();
        neiliValue = transform.Find("GongLiPack/Neili/Value").GetComponent<Text>();
        tiliValue = transform.Find("GongLiPack/Tili/Value").GetComponent<Text>();
        time = transform.Find("Time/Value").GetComponent<Text>();
        actionValue = transform.Find("ActionBar/Text").GetComponent<Text>();
        moneyValue = transform.Find("MoneyPack/Value").GetComponent<Text>();
        charStat = transform.Find("CharacterStatUI").GetComponent<StatUI>();
        // Clearing the static event drops all existing subscribers, including other StatUI
        // instances, before this panel's StatUI subscribes again.
        StatUI.OnUpdateStat = null;
        charStat.Init();
        
        gd = GameManager.Instance.GameData;
        // Caches start at the current values, so the first tili and neili refresh in InitPanel
        // shows no color flash.
        hungerCache = gd.Hunger;
        healthCache = gd.Health;
        neiliCache = gd.Neili;
        tiliCache = gd.Tili;
        base.Init();
        RegisterEvent(EventCode.OnClickOpenWindow);
        RegisterEvent(EventCode.OnClickCloseWindow);
        RegisterEvent(EventCode.GameStart);
        RegisterEvent(EventCode.EnterGameScene);
        RegisterEvent(EventCode.OnUpdateHealth);
        RegisterEvent(EventCode.OnUpdateHunger);
        RegisterEvent(EventCode.OnUpdateTili);
        RegisterEvent(EventCode.OnUpdateNeili);
        RegisterEvent(EventCode.OnUpdateMoney);
        RegisterEvent(EventCode.OnGoingToNextDay);
        RegisterEvent(EventCode.OnUpdateActionValue);
        InitPanel();
    }

    private void InitPanel()
    {
        // Hunger and health are set instantly, while neili and tili always tween, here between
        // equal values; UpdateActionValue parses the existing label, so that label must already
        // hold an integer.
        UpdateHealth();
        UpdateHunger();
        UpdateNeili();
        UpdateTili();
        UpdateActionValue();
        UpdateCurrentDay();
        
        charStat.UpdateStat(gd.Stats,true);
        moneyValue.text = gd.Money.ToString();
    }
    private void UpdateHunger( bool isAnim = false)
    {
        if (!isAnim)
        {
            // E.g. 30 of 100 hunger gives a fill of 0.3 and the label 30/100.
            barFillHunger.fillAmount = (float)gd.Hunger / gd.MaxHunger;
            hungerValue.text = gd.Hunger.ToString()+ "/" + gd.MaxHunger;
            hungerCache = gd.Hunger;
        }
        else
        {
            barFillHunger.DOFillAmount((float)gd.Hunger / gd.MaxHunger, StaticData.UpdatePanelProgressBarTime);
            // The label counts from the cached value to the new one over 1.5 seconds while its
            // color fades from green or red back to white.
            float tmpFloat = hungerCache;
            if (gd.Hunger != hungerCache)
            {
                hungerValue.color = gd.Hunger >= hungerCache ? Color.green : Color.red;
                hungerValue.DOColor(Color.white, 1.5f).SetEase(Ease.InOutBack);
            }

            DOTween.To(()=>tmpFloat,x=> tmpFloat =x,gd.Hunger,1.5f)
                .OnUpdate(()=>
                {
                    hungerValue.text = ((int)tmpFloat).ToString()+ "/" + gd.MaxHunger;
                }).OnComplete(() => { hungerCache = gd.Hunger; });
        }
            
    }

    private void UpdateHealth( bool isAnim = false)
    {
        if (!isAnim)
        {
            // Unlike the hunger path, this instant branch leaves healthCache unchanged.
            barFillHealth.fillAmount = (float)gd.Health / gd.MaxHealth;
            healthValue.text = gd.Health.ToString()+ "/" + gd.MaxHealth;
        }
        else
        {
            barFillHealth.DOFillAmount((float)gd.Health / gd.MaxHealth, StaticData.UpdatePanelProgressBarTime);
            float tmpFloat = healthCache;
            if (gd.Health != healthCache)
            {
                healthValue.color = gd.Health >= healthCache ? Color.green : Color.red;
                healthValue.DOColor(Color.white, 1.5f).SetEase(Ease.InOutBack);
            }

            DOTween.To(()=>tmpFloat,x=> tmpFloat =x,gd.Health,1.5f)
                .OnUpdate(()=>
                {
                    healthValue.text = ((int)tmpFloat).ToString()+ "/" + gd.MaxHealth;
                }).OnComplete(() => { healthCache = gd.Health; });
        }
            
    }
    private void UpdateMoney(bool isAnim=false)
    {
        if (!isAnim)
        {
            moneyValue.text = gd.Money.ToString();
            return;
        }
        // The start value is read back from the label, so it must hold an integer; money keeps no
        // cache field.
        float tmpFloat = int.Parse(moneyValue.text);
        if (gd.Money!=tmpFloat)
        {
            moneyValue.color = gd.Money > tmpFloat ? Color.green : Color.red;
            moneyValue.DOColor(Color.white, 1.5f).SetEase(Ease.InOutBack);
        }
        
        DOTween.To(()=>tmpFloat,x=>tmpFloat =x, gd.Money, 1.5f)
            .OnUpdate(()=>{ moneyValue.text = ((int)tmpFloat).ToString(); });
    }
    private void UpdateNeili(  )
    {
        float tmpFloat = neiliCache;
        
        if (gd.Neili!=neiliCache)
        {
            neiliValue.color = gd.Neili >=neiliCache ? Color.green : Color.red;
            // Neili and tili fade back to their own colors instead of white, and the count tween
            // runs even when nothing changed.
            neiliValue.DOColor(StaticData.neiliColor, 1.5f).SetEase(Ease.InOutBack);
        }
        
        DOTween.To(()=>tmpFloat,x=> tmpFloat =x,gd.Neili,1.5f)
            .OnUpdate(()=>
            {
                neiliValue.text = ((int)tmpFloat).ToString()+"/" + gd.MaxNeili;
            }).OnComplete(()=> { neiliCache = gd.Neili; });
        
    }
    private void UpdateTili()
    {
        float tmpFloat = tiliCache;
        if (gd.Tili!=tiliCache)
        {
            tiliValue.color = gd.Tili>=tiliCache ? Color.green : Color.red;
            tiliValue.DOColor(StaticData.tiliColor, 1.5f).SetEase(Ease.InOutBack);
        }
        
        DOTween.To(()=>tmpFloat,x=> tmpFloat =x,gd.Tili,1.5f)
            .OnUpdate(()=> { tiliValue.text = ((int)tmpFloat).ToString()+"/" + gd.MaxTili; })
            .OnComplete(()=> { tiliCache = gd.Tili; });
        
    }

    private void UpdateActionValue()
    {
        // The previous count comes from the label text; the new value is written at once without a
        // count tween, and only the color flashes.
        int tmpInt = int.Parse(actionValue.text);
        if (tmpInt!=gd.CurrentAction)
        {
            actionValue.color=gd.CurrentAction >= tmpInt ? Color.green : Color.red;
            actionValue.DOColor(Color.white, 1.5f).SetEase(Ease.InOutBack);
        }

        actionValue.text = gd.CurrentAction.ToString();
    }

    private void UpdateCurrentDay()
    {
        time.text = gd.CurrentDay.ToString();
    }
    public override void Execute(string eventcode, object args)
    {
        switch (eventcode)
        {
            case EventCode.OnClickOpenWindow:
                // args carries the WindowType for open clicks; the Elder window opens without
                // switching the game to window mode.
                Action openWindow = () =>
                {
                    SendEvent(EventCode.OpenWindow,args);
                    if ((WindowType)args != WindowType.Elder)
                    {
                        GameManager.Instance.ChangeGameMode(GameMode.Window);
                    }
                };
                // Windows already visited open at once; otherwise openWindow is handed to
                // PlotSystem.TryRunPlot as its callback.
                if (GameManager.Instance.tempDataBlock.visitedWindow.Contains((WindowType)args))
                {
                    openWindow();
                    return;
                }
                PlotSystem.Instance.TryRunPlot((WindowType)args, openWindow);
                break;
            case EventCode.OnClickCloseWindow:
                // Closing any window returns to normal mode, including Elder, which never entered
                // window mode.
                GameManager.Instance.ChangeGameMode(GameMode.Normal);
                break;
            case EventCode.EnterGameScene :
                // EnterGameScene and GameStart run the same slide with the flag inverted, the
                // first nearly instant and the second with a duration of 1.
                AnimationBase.Instance.SlideInOrOut_CameraOverlay(AnimationBase.SlideType.Up,true, transform,0.005f);
                break;
            case EventCode.GameStart :
                AnimationBase.Instance.SlideInOrOut_CameraOverlay(AnimationBase.SlideType.Up,false, transform,1);
                break;
            case EventCode.OnUpdateHunger:
                UpdateHunger(true);
                break;
            case EventCode.OnUpdateHealth:
                UpdateHealth(true);
                break;
            case EventCode.OnUpdateMoney:
                UpdateMoney(true);
                break;
            case EventCode.OnUpdateTili:
                UpdateTili();
                break;
            case EventCode.OnUpdateNeili:
                UpdateNeili();
                break;
            case EventCode.OnUpdateActionValue:
                UpdateActionValue();
                break;
            // This event only rewrites the day label; the bars refresh through their own events.
            case EventCode.OnGoingToNextDay:
                UpdateCurrentDay();
                break;
        }
        
    }

}
