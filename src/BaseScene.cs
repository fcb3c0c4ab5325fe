/*
 * Drives the main hub screen. Twelve child buttons are looked up by name, each place button asks
 * for its window through an OnClickOpenWindow event, and button visibility follows the saved
 * UnlockedButtons list. Init hides every button and then replays that list without messages. Later
 * UnLockButton events append to the list, reveal the button and announce it. Unlocking the market
 * retires the elder, hiding its button and dropping it from the list.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class BaseScene : MonoBase
{
    float baseConsumingHuner;
    float baseCosumingHealth;
    /// <summary>
    /// Each button field is filled in Init from a child of this object, so the children must exist
    /// under exactly the names passed to Find.
    /// </summary>
    Button wuGuanButton;
    Button miLinButton;
    Button mountButton;
    Button marketButton;
    Button hanTanButton;
    Button inventoryChiButton;
    Button craftingButton;
    Button blackSmithButton;
    Button barButton;
    Button olderButton;
    Button docButton;
    Button sleepButton;
    GameData gameData;
    public override void Init()
    {
        wuGuanButton = base.transform.Find("WuGuanButton").GetComponent<Button>();
        miLinButton = base.transform.Find("MiLinButton").GetComponent<Button>();
        mountButton = base.transform.Find("MountButton").GetComponent<Button>();
        marketButton = base.transform.Find("MarketButton").GetComponent<Button>();
        hanTanButton = base.transform.Find("HanTanButton").GetComponent<Button>();
        inventoryChiButton = base.transform.Find("InventoryButton").GetComponent<Button>();
        craftingButton = base.transform.Find("CraftingButton").GetComponent<Button>();
        blackSmithButton = base.transform.Find("BlackSmithButton").GetComponent<Button>();
        barButton = base.transform.Find("BarButton").GetComponent<Button>();
        olderButton = base.transform.Find("OlderButton").GetComponent<Button>();
        docButton = base.transform.Find("DocButton").GetComponent<Button>();
        sleepButton = base.transform.Find("SleepButton").GetComponent<Button>();

        // Every place button only acts in GameMode.Normal and ignores clicks in any other mode.
        // The scene never opens the window itself; it only raises the event with the target
        // WindowType.
        wuGuanButton.onClick.AddListener(() =>
        {
            if (Singleton<GameManager>.Instance.GameMode == GameMode.Normal)
            {
                SendEvent(EventCode.OnClickOpenWindow, WindowType.WuGuan);

            }
        });

        marketButton.onClick.AddListener(() =>
        {
            if (Singleton<GameManager>.Instance.GameMode == GameMode.Normal)
            {
                SendEvent(EventCode.OnClickOpenWindow, WindowType.Market);

            }
        });

        miLinButton.onClick.AddListener(() =>
        {
            if (Singleton<GameManager>.Instance.GameMode == GameMode.Normal)
            {
                SendEvent(EventCode.OnClickOpenWindow, WindowType.Milin);

            }
        });

        mountButton.onClick.AddListener(() =>
        {
            if (Singleton<GameManager>.Instance.GameMode == GameMode.Normal)
            {
                SendEvent(EventCode.OnClickOpenWindow, WindowType.BackTrail);

            }
        });
        hanTanButton.onClick.AddListener(() =>
        {
            if (Singleton<GameManager>.Instance.GameMode == GameMode.Normal)
            {
                SendEvent(EventCode.OnClickOpenWindow, WindowType.HanTan);

            }
        });

        inventoryChiButton.onClick.AddListener(() =>
        {
            if (Singleton<GameManager>.Instance.GameMode == GameMode.Normal)
            {
                SendEvent(EventCode.OnClickOpenWindow, WindowType.Inventory);

            }
        });
        craftingButton.onClick.AddListener(() =>
        {
            if (Singleton<GameManager>.Instance.GameMode == GameMode.Normal)
            {
                SendEvent(EventCode.OnClickOpenWindow, WindowType.Crafting);

            }
        });
        blackSmithButton.onClick.AddListener(() =>
        {
            if (Singleton<GameManager>.Instance.GameMode == GameMode.Normal)
            {
                SendEvent(EventCode.OnClickOpenWindow, WindowType.BlackSmith);

            }
        });
        barButton.onClick.AddListener(() =>
        {
            if (Singleton<GameManager>.Instance.GameMode == GameMode.Normal)
            {
                SendEvent(EventCode.OnClickOpenWindow, WindowType.Bar);

            }
        });
        olderButton.onClick.AddListener(() =>
        {
            if (Singleton<GameManager>.Instance.GameMode == GameMode.Normal)
            {
                SendEvent(EventCode.OnClickOpenWindow, WindowType.Elder);

            }
        });
        docButton.onClick.AddListener(() =>
        {
            if (Singleton<GameManager>.Instance.GameMode == GameMode.Normal)
            {
                SendEvent(EventCode.OnClickOpenWindow, WindowType.Doctor);

            }
        });

        // The sleep button skips the GameMode check and goes straight to the sleep panel.
        sleepButton.onClick.AddListener(Sleep);
        base.Init();
        // gameData must be set before the restore loop below, because UnlockButton reads and edits
        // its UnlockedButtons list.
        gameData = Singleton<GameManager>.Instance.GameData;
        // Subscribing here lets other code unlock a hub button by raising UnLockButton with a
        // WindowType argument.
        RegisterEvent(EventCode.UnLockButton);
        // Hiding every button first means that only the entries in the saved list end up visible
        // after the restore.
        CloseAllButton();


        // Restoring from save passes false, so the list is not appended to again and no unlock
        // message is shown on load. A copy is walked, since the market's unlock removes Elder.
        foreach (var w in gameData.UnlockedButtons.ToArray())
        {
            UnlockButton(w,false);
        }
    }

    /// <summary>
    /// Hides all twelve buttons; UnlockButton and OpenAll are the only code here that shows them
    /// again.
    /// </summary>
    void CloseAllButton()
    {
        wuGuanButton.gameObject.SetActive(false);
        miLinButton.gameObject.SetActive(false);
        mountButton.gameObject.SetActive(false);
        marketButton.gameObject.SetActive(false);
        hanTanButton.gameObject.SetActive(false);
        inventoryChiButton.gameObject.SetActive(false);
        craftingButton.gameObject.SetActive(false);
        blackSmithButton.gameObject.SetActive(false);
        barButton.gameObject.SetActive(false);
        olderButton.gameObject.SetActive(false);
        docButton.gameObject.SetActive(false);
        sleepButton.gameObject.SetActive(false);
    }
    /// <summary>
    /// Shows the button for one WindowType. isInGameAdd separates a fresh unlock, which records the
    /// type and shows a message, from a restore, which only shows the button.
    /// </summary>
    void UnlockButton(WindowType w, bool isInGameAdd = true)
    {
        if (isInGameAdd)
        {
            // Returning here keeps each WindowType in the list only once, and a repeated unlock
            // event shows no second message.
            if (gameData.UnlockedButtons.Contains(w))
                return;
            gameData.UnlockedButtons.Add(w);
        }

        // A WindowType with no case below is still stored in the list when added in game, but it
        // changes nothing on screen.
        switch (w)
        {
            case WindowType.BackTrail:
                mountButton.gameObject.SetActive(true);
                if (isInGameAdd)
                {
                    WarningMsgManager.Instance.ShowMsg("解锁了新场景：后山", WarningColor.white);
                }
                break;
            case WindowType.Bar:
                barButton.gameObject.SetActive(true);

                if (isInGameAdd)
                {
                    WarningMsgManager.Instance.ShowMsg("解锁了新场景：酒馆", WarningColor.white);
                }
                break;
            case WindowType.BlackSmith:
                blackSmithButton.gameObject.SetActive(true);

                if (isInGameAdd)
                {
                    WarningMsgManager.Instance.ShowMsg("解锁了新场景：铁匠", WarningColor.white);
                }
                break;
            case WindowType.Crafting:
                craftingButton.gameObject.SetActive(true);

                if (isInGameAdd)
                {
                    WarningMsgManager.Instance.ShowMsg("解锁了新功能：制作", WarningColor.white);
                }
                break;
            case WindowType.Doctor:
                docButton.gameObject.SetActive(true);

                if (isInGameAdd)
                {
                    WarningMsgManager.Instance.ShowMsg("解锁了新场景：密林医仙", WarningColor.white);
                }
                break;
            case WindowType.Elder:
                olderButton.gameObject.SetActive(true);

                if (isInGameAdd)
                {
                    WarningMsgManager.Instance.ShowMsg("解锁了新场景：神秘老者", WarningColor.white);
                }
                break;
            case WindowType.HanTan:
                hanTanButton.gameObject.SetActive(true);

                if (isInGameAdd)
                {
                    WarningMsgManager.Instance.ShowMsg("解锁了新场景：寒潭", WarningColor.white);
                }
                break;
            case WindowType.Inventory:
                inventoryChiButton.gameObject.SetActive(true);

                if (isInGameAdd)
                {
                    WarningMsgManager.Instance.ShowMsg("解锁了新功能：背包", WarningColor.white);
                }
                break;
            case WindowType.Market:
                marketButton.gameObject.SetActive(true);
                // The market replaces the elder: the elder's button is hidden, and Elder leaves
                // the saved list, so the next load does not restore it.
                olderButton.gameObject.SetActive(false);
                if (gameData.UnlockedButtons.Contains(WindowType.Elder))
                {
                    // Because Elder is no longer in the list, a later in-game Elder unlock passes
                    // the duplicate check and shows its button again.
                    gameData.UnlockedButtons.Remove(WindowType.Elder);
                }
                if (isInGameAdd)
                {
                    WarningMsgManager.Instance.ShowMsg("解锁了新场景：集市", WarningColor.white);
                }
                break;
            case WindowType.Milin:
                miLinButton.gameObject.SetActive(true);

                if (isInGameAdd)
                {
                    WarningMsgManager.Instance.ShowMsg("解锁了新场景：密林", WarningColor.white);
                }
                break;
            case WindowType.Sleep:
                sleepButton.gameObject.SetActive(true);

                if (isInGameAdd)
                {
                    WarningMsgManager.Instance.ShowMsg("解锁了新功能：睡觉", WarningColor.white);
                }
                break;
            case WindowType.WuGuan:
                wuGuanButton.gameObject.SetActive(true);

                if (isInGameAdd)
                {
                    WarningMsgManager.Instance.ShowMsg("解锁了新场景：武馆", WarningColor.white);
                }
                break;
        }
    }
    /// <summary>
    /// Sleeping is handed entirely to the SleepWarningPanel singleton; this scene neither checks
    /// the game mode nor changes any button.
    /// </summary>
    void Sleep()
    {
        SleepWarningPanel.Instance.Sleep();
    }
    /// <summary>
    /// Shows all twelve buttons, including the elder alongside the market, without touching
    /// UnlockedButtons, so a later Init falls back to the saved set.
    /// </summary>
    public void OpenAll()
    {
        wuGuanButton.gameObject.SetActive(true);
        miLinButton.gameObject.SetActive(true);
        mountButton.gameObject.SetActive(true);
        marketButton.gameObject.SetActive(true);
        hanTanButton.gameObject.SetActive(true);
        inventoryChiButton.gameObject.SetActive(true);
        craftingButton.gameObject.SetActive(true);
        blackSmithButton.gameObject.SetActive(true);
        barButton.gameObject.SetActive(true);
        olderButton.gameObject.SetActive(true);
        docButton.gameObject.SetActive(true);
        sleepButton.gameObject.SetActive(true);
    }
    /// <summary>
    /// Handles only UnLockButton, which Init registers; any other event code falls through the
    /// switch.
    /// </summary>
    public override void Execute(string eventcode, object args)
    {
        switch (eventcode)
        {
            case EventCode.UnLockButton:
                // args must be a boxed WindowType, because unboxing any other type throws
                // InvalidCastException. The call keeps UnlockButton's default, so unlocks from
                // events are recorded and announced.
                UnlockButton((WindowType)args);
                break;


        }



    }
}
