/*
 * Plays a plot segment's story entries one after another through PlotSystem; each Play activates
 * the current entry and sets what runs when it finishes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
[CreateAssetMenu(fileName = "Plot_SingleSeg", menuName = "ScriptableObjects/Plot/Plot_SingleSeg")]
public class Plot_SingleSeg : ScriptableObject
{
    /// <summary>
    /// 这个剧情是否可以被重复
    /// </summary>
    public bool repeatable;
    /// <summary>
    /// 这段故事的触发条件
    /// </summary>
    public PlotTriggerCondition triggerCondition;

    /// <summary>
    /// 这段故事的分支
    /// </summary>
    public List<StoryBase> story;
    /// <summary>
    /// Index of the next entry to play; it keeps its value between plays until ResetSeg sets it
    /// back to 0.
    /// </summary>
    int currentBranch = 0;

    /// <summary>
    /// 激活当前故事！！！
    /// </summary>

    public void Play(Action _finishAction = null)
    {
        if (story == null || story.Count == 0)
        {
            Debug.LogError("事件不正确");
            return;
        }

        story[currentBranch].ActivatePlot();
        currentBranch++;
        Debug.Log(currentBranch + "of story seg"+ story.Count);
        // With two entries, the first Play activates entry 0 and sets the finish action to Play
        // again. That call activates entry 1 and sets the final action, which restores Normal
        // mode, runs the caller's action and clears itself.
        if (story.Count > currentBranch)
        {
            PlotSystem.Instance.SetFinishAction(()=>Play(_finishAction));
        }
        else
        {
            PlotSystem.Instance.SetFinishAction(delegate ()
            {
                Singleton<GameManager>.Instance.ChangeGameMode(GameMode.Normal);

                _finishAction?.Invoke();
                PlotSystem.Instance.SetFinishAction(null);
            });
        }
        PlotSystem.Instance.NextAction();

    }
    public void ResetSeg()
    {
        currentBranch = 0;
    }
}
