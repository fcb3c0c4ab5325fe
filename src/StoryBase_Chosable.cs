/*
 * Registers a choice dialogue with PlotSystem and hands PlotTalk one consequence action per
 * reward, so the choice index selects both the reward and the follow-up fight.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "StorySeg_Chosable", menuName = "ScriptableObjects/Story_Seg/StorySeg_Chosable")]
public class StoryBase_Chosable : StoryBase
{
    public List<PlotReward> rewards = new List<PlotReward>();

    public List<EnemyName> followingFights = new List<EnemyName>();

    public override void ActivatePlot()
    {
        // Activation is skipped outside Normal mode; otherwise the mode becomes Plot.
        if (Singleton<GameManager>.Instance.GameMode != GameMode.Normal)
        {
            Debug.LogWarning("游戏状态不在normal");
            return;
        }
        Singleton<GameManager>.Instance.ChangeGameMode(GameMode.Plot);

        List<Action> allSequenceAct = new List<Action>();

        for (int i = 0; i < rewards.Count; i++)
        {
            // Each action grants rewards[index] and, if followingFights[index] is not None,
            // registers that battle, so followingFights needs at least as many entries as rewards.
            // For example, picking the second choice runs allSequenceAct[1].
            int index = i;
            Action sequenceAct = () =>
            {
                if (rewards[index] != null)
                    rewards[index].GetReward();
                //当战斗!=None时
                if (followingFights[index] != EnemyName.None)
                {
                    //加入开启战斗行为
                    PlotSystem.Instance.RegisterAction(() =>
                    {
                        EventManager.Instance.OnSendEvent(EventCode.StartBattle, followingFights[index]);
                    }, "注册战斗");
                }
            };
            allSequenceAct.Add(sequenceAct);


        }
        // The list travels through StartPlotTalk; PlotTalk runs the chosen action and then
        // PlotSystem.NextAction.
        PlotSystem.Instance.RegisterAction(() =>
        {
            EventManager.Instance.OnSendEvent(EventCode.StartPlotTalk, new StartTalkArgs()
            {
                talkID = this.talkID,
                ChosableFinishAction = allSequenceAct
            });
        }, "注册有选择的对话");
    }
}
