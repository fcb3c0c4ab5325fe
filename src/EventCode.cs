/*
 * String keys for the event system, registered for and sent by MonoBase components, such as the
 * drag events passed between the hand and the drag holder. Receivers switch on the string value,
 * not the constant's name, so a new key needs a value no other constant uses. Two static delegates
 * carry a stat type and an amount for player and enemy stat gains.
 */
using System;

public class EventCode
{
    public const string GameStart = "OnGameStart";

    public const string EnterGameScene = "EnterGameScene";

    public const string OnClickCloseWindow = "OnCloseWindow";
    public const string OnClickOpenWindow = "OnClickOpenWindow";
    public const string OpenWindow = "OpenWindow";
    public const string OnUpdateHunger = "OnUpdateHunger";

    public const string OnUpdateHealth = "OnUpdateHealth";

    public const string OnUpdateMoney = "OnUpdateMoney";

    public const string OnUpdateTili = "OnUpdateTili";

    public const string OnUpdateNeili = "OnUpdateNeili";

    public const string OnUpdateActionValue = "OnUpdateActionValue";

    public const string OnGoingToNextDay = "OnGoingToNextDay";

    public const string StartBattle = "StartBattle";

    public const string EndBattle = "EndBattle";

    public const string NextBattlePace = "NextBattlePace";

    public const string ReturnBaseCardToChooseCard = "ReturnBaseCardToChooseCard";

    public const string DragCard = "DragCard";

    public const string DragCardCancel = "DragCardCancel";

    public const string DragCardCompleted = "DragCardCompleted";

    public const string ChangeHealthBar = "ChangeHealthBar";

    public const string StartPlotTalk = "StatPlotTalk";

    public const string UseTiliInBattle = "UseTiliInBattle";

    public const string UseNeliInBattle = "UseNeliInBattle";

    public const string ChangeStrPointInBattle = "ChangeStrPointInBattle";

    public const string UnLockButton = "UnLockButton";


    /// <summary>
    /// Being static, each delegate is shared by every subscriber, and it stays null until a handler
    /// is added.
    /// </summary>
    public static Action<StatType, int> PlayerGettingStat;

    public static Action<StatType, int> EnemyGettingStat;

}
