/*
 * Registers with PlotSystem a dialogue, a reward step and an optional battle for a story entry
 * that has no choices.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "StorySeg_NoChoose", menuName = "ScriptableObjects/Story_Seg/Story_NoChoose")]
public class StoryBase_NoChoose : StoryBase
{
    public PlotReward reward;

    public EnemyName followingFight;

    public override void ActivatePlot()
    {
        if (Singleton<GameManager>.Instance.GameMode != GameMode.Normal)
        {
            Debug.LogWarning("游戏状态不在normal");
            return;
        }
        Singleton<GameManager>.Instance.ChangeGameMode(GameMode.Plot);

        // The dialogue action does not advance by itself; PlotTalk calls PlotSystem.NextAction
        // when the dialogue closes.
        PlotSystem.Instance.RegisterAction(() =>
        {
            EventManager.Instance.OnSendEvent(EventCode.StartPlotTalk, new StartTalkArgs()
            {
                talkID = this.talkID
        });},"注册没有选择的对话");

        PlotSystem.Instance.RegisterAction(() =>
        {
            //舀取奖励
            if (reward != null)
                reward.GetReward();
            // The reward step calls NextAction itself after granting the reward, as nothing else
            // in this step does.
            PlotSystem.Instance.NextAction();
        },"注册战利品");

        if (followingFight != EnemyName.None)
        {
            PlotSystem.Instance.RegisterAction(() =>
            {
                EventManager.Instance.OnSendEvent(EventCode.StartBattle, followingFight);
            }, "注册战斗");
        }
    }
}
