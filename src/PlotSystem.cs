/*
 * Picks and plays story segments when the player enters a window, and keeps plot progress in
 * GameData. Init registers the singleton and prunes the configured lists: finished plots are
 * dropped, and series already under way move to PriorSeqStory. TryRunPlot tries the main line,
 * started series, new series and random plots in turn. The series and random tiers pick at random
 * among plots whose trigger condition and location both match. Each tier resets and plays the
 * chosen segment, and appends bookkeeping to the finish action that advances GameData or retires
 * the plot through CastPlot. A separate action queue runs registered actions one per NextAction
 * call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlotSystem : MonoBehaviour
{
    private GameData gd;
    /// <summary>
    /// NextAction runs this whenever the queue is empty, and it is not cleared after running.
    /// </summary>
    private Action finishAction;

    public static PlotSystem Instance;
    Queue<Action> actionQ = new Queue<Action>();

    public Plot_MultipleSeg mainPlotStory;

    public List<Plot_Random> allAvailableRanStory = new List<Plot_Random>();

    public List<Plot_MultipleSeg> allAvailableSeqStory = new List<Plot_MultipleSeg>();

    /// <summary>
    /// Series plots that have an entry in CurrentSegInSeriesPlot; a series leaves
    /// allAvailableSeqStory when it moves here.
    /// </summary>
    public List<Plot_MultipleSeg> PriorSeqStory=new List<Plot_MultipleSeg>();

    /// <summary>
    /// Plots retired by CastPlot are kept in these lists after leaving the pools.
    /// </summary>
    List<Plot_SingleSeg> castedRanStory=new List<Plot_SingleSeg>();
    List<Plot_MultipleSeg> castedSeqStory=new List<Plot_MultipleSeg>();
    public void Init()
    {
        gd=Singleton<GameManager>.Instance.GameData;
        // gd is fetched before the duplicate check; a second instance removes its own component
        // and skips the pruning.
        if(Instance != null)
        {
            Destroy(this);
            return;
        }
        else
        {
            Instance= this;
        }
        for(int i=0;i< allAvailableRanStory.Count; i++)
        {
            if (gd.FinishedPlot.Contains(allAvailableRanStory[i].Index))
            {
                Debug.Log("移除剧情" + allAvailableRanStory[i].Index);
                // The i-- after RemoveAt makes the loop re-check the element that shifted into
                // slot i: with [A,B,C] and A finished, B moves to 0 and is examined next.
                allAvailableRanStory.RemoveAt(i);
                i--;
            }
        }

        for (int i = 0; i < allAvailableSeqStory.Count; i++)
        {
            if (gd.FinishedPlot.Contains(allAvailableSeqStory[i].Index))
            {
                Debug.Log("移除剧情" + allAvailableSeqStory[i].Index);
                allAvailableSeqStory.RemoveAt(i);
                i--;
            }
            else if (gd.CurrentSegInSeriesPlot.ContainsKey(allAvailableSeqStory[i].Index))
            {
                Debug.Log("连续剧情已触发" + allAvailableSeqStory[i].Index + " : " + gd.CurrentSegInSeriesPlot[allAvailableSeqStory[i].Index]);
                // A started series is moved rather than copied, so later lookups find it in
                // exactly one pool.
                PriorSeqStory.Add(allAvailableSeqStory[i]);
                allAvailableSeqStory.RemoveAt(i);
                i--;
            }
        }
    }

    /// <summary>
    /// Runs one queued action per call, so each action must call NextAction again to continue; a
    /// null entry is dequeued and skipped. Once the queue is empty, finishAction runs on this call
    /// and on every later call.
    /// </summary>
    public void NextAction()
    {
        if (actionQ.Count > 0)
        {
            Debug.Log("StartAction of"+actionQ.Count);
            actionQ.Dequeue()?.Invoke();
        }
        else
        {
            Debug.Log("No Remaining Action");
            finishAction?.Invoke();
        }
    }

    public void RegisterAction(Action action,string debug) {
        actionQ.Enqueue(action);
        Debug.Log(debug);
    }
    public void SetFinishAction(Action _finishAction)
    {
        finishAction = _finishAction;
    }

    bool CheckLocation(Plot_SingleSeg plot, WindowType windowType = WindowType.NULL)
    {
        return plot.triggerCondition.isEventInTheLocation(windowType);
    }


    public void ReAssetCondition() { }

    /// <summary>
    /// Plots are tried in the order main line, started series, new series, then random. The first
    /// one that plays ends the search, and the finish action runs when it ends.
    /// </summary>
    public void TryRunPlot(WindowType windowType = WindowType.NULL, Action _finishAction = null)
    {
        if(gd==null)
            gd = Singleton<GameManager>.Instance.GameData;
        // The window is marked visited before any plot is tried, and is unmarked only when nothing
        // played and a finish action was given.
        Singleton<GameManager>.Instance.tempDataBlock.visitedWindow.Add(windowType);
        if (TryMain(windowType, _finishAction))
        {
            return;
        }

        if (TrySeriesPriorPlot(windowType, _finishAction))
        {
            return;
        }
        if (TrySeriesPlot(windowType, _finishAction))
        {
            return;
        }
        else if (TryRandomPlot(windowType, _finishAction))
        {
            return;
        }

        if (_finishAction != null)
        {
            _finishAction.Invoke();
            Singleton<GameManager>.Instance.tempDataBlock.visitedWindow.Remove(windowType);
        }


    }

    private bool TryMain(WindowType windowType = WindowType.NULL, Action _finishAction = null)
    {
        
        Debug.Log("尝试进行主线剧情");
        // Only the segment at MainPlotCurrentSeg is considered, and once that index passes the
        // last story the main line stops offering segments.
        if (mainPlotStory == null || gd.MainPlotCurrentSeg >= mainPlotStory.stories.Count)
        {
            return false;
        }
        Plot_SingleSeg seg = mainPlotStory.stories[gd.MainPlotCurrentSeg];
        
        if (seg.triggerCondition.MeetCondition()&&seg.triggerCondition.isEventInTheLocation(windowType))
        {
            // Playing the last segment appends GameWin after the caller's action; with 3 stories
            // and index 2, 2+1 >= 3.
            if (gd.MainPlotCurrentSeg + 1 >= mainPlotStory.stories.Count)
            {
                _finishAction += () => { Singleton<GameManager>.Instance.GameWin(); };
            }
            seg.ResetSeg();
            seg.Play(_finishAction);

            // The index advances when play starts, not when the segment ends.
            gd.MainPlotCurrentSeg++;
            
            return true;
        }
        
        return false;
    }

    private bool TrySeriesPlot(WindowType windowType = WindowType.NULL, Action _finishAction = null)
    {
        Debug.Log("尝试进行未开启的连续剧剧情");

        List<Plot_MultipleSeg> avaliablePlot = new List<Plot_MultipleSeg>();
        foreach (Plot_MultipleSeg plot in allAvailableSeqStory)
        {
            if (plot.stories[0].triggerCondition.MeetCondition()&& CheckLocation(plot.stories[0],windowType))
            {
                avaliablePlot.Add(plot);
            }
        }

        if (avaliablePlot.Count > 0)
        {
            Plot_MultipleSeg multiPlot = avaliablePlot[UnityEngine.Random.Range(0, avaliablePlot.Count)];
            Plot_SingleSeg plotSeg = multiPlot.stories[0];

            plotSeg.ResetSeg();

            // A combined delegate runs its parts in the order they were added, so this bookkeeping
            // runs after the caller's action when the segment ends.
            _finishAction += () =>
            {
                // Only segment 0 was played, so the next index is 1, and a series with one segment
                // is retired at once.
                int currentSeg = 1;
                if (currentSeg < multiPlot.stories.Count)
                {
                    Singleton<GameManager>.Instance.GameData.PartFinished_SeriesPlot(multiPlot.Index, currentSeg);

                    allAvailableSeqStory.Remove(multiPlot);

                    PriorSeqStory.Add(multiPlot);

                }
                else
                {
                    CastPlot(multiPlot);

                }
            };

            // One unit of each necessary item is taken before the segment plays.
            LostNecessaryItem(plotSeg);
            plotSeg.Play(_finishAction);
           
            return true;
        }
        return false;

    }



    private bool TrySeriesPriorPlot(WindowType windowType = WindowType.NULL, Action _finishAction = null)
    {
        Debug.Log("尝试进行已开启的连续剧剧情");
        List<Plot_MultipleSeg> avaliablePlot = new List<Plot_MultipleSeg>();
        foreach (Plot_MultipleSeg plot in PriorSeqStory)
        {
            if (Singleton<GameManager>.Instance.GameData.CurrentSegInSeriesPlot.ContainsKey(plot.Index))
            {
                Debug.Log("sdf");
                // This is the index of the next segment, as stored by PartFinished_SeriesPlot or
                // by the save.
                int currentSeg = Singleton<GameManager>.Instance.GameData.CurrentSegInSeriesPlot[plot.Index];

                if (plot.stories[currentSeg].triggerCondition.MeetCondition() && CheckLocation(plot.stories[currentSeg], windowType))
                {
                    Debug.Log("sdf");
                    avaliablePlot.Add(plot);
                }
            }
        }

        if (avaliablePlot.Count > 0)
        {
            Plot_MultipleSeg multiPlot = avaliablePlot[UnityEngine.Random.Range(0, avaliablePlot.Count)];
            int currentSeg = Singleton<GameManager>.Instance.GameData.CurrentSegInSeriesPlot[multiPlot.Index];
            Plot_SingleSeg plotSeg = multiPlot.stories[currentSeg];

            plotSeg.ResetSeg();

            _finishAction += () =>
            {
                // The captured currentSeg is advanced here. With 3 stories at index 1 it becomes 2
                // and is stored. At index 2 it becomes 3, and the plot is cast.
                currentSeg++;



                if (currentSeg < multiPlot.stories.Count)
                {
                    Singleton<GameManager>.Instance.GameData.PartFinished_SeriesPlot(multiPlot.Index, currentSeg);
                }
                else
                {
                    CastPlot(multiPlot);

                }
            };

            LostNecessaryItem(plotSeg);
            plotSeg.Play(_finishAction);
         
            return true;
        }
        return false;

    }


    private bool TryRandomPlot(WindowType windowType = WindowType.NULL, Action _finishAction = null)
    {
        Debug.Log("尝试进行随机剧情");
        List<Plot_Random> avaliablePlot = new List<Plot_Random>();
        foreach (Plot_Random plot in allAvailableRanStory)
        {
            if (plot.triggerCondition.MeetCondition() && CheckLocation(plot, windowType))
            {
                avaliablePlot.Add(plot);
            }
        }

        if (avaliablePlot.Count > 0)
        {
            Plot_Random plot = avaliablePlot[UnityEngine.Random.Range(0, avaliablePlot.Count)];

            plot.ResetSeg();

            // Repeatable random plots stay in the pool; the others are retired when they end.
            if (!plot.repeatable)
            {
                _finishAction += () => { CastPlot(plot); };
            }

            
            plot.Play(_finishAction);
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Recording the plot as finished in GameData makes Init drop it on later loads.
    /// </summary>
    public void CastPlot(Plot_Random p)
    {
        allAvailableRanStory.Remove(p);
        Singleton<GameManager>.Instance.GameData.FinishPlot(p.Index);

        castedRanStory.Add(p);
    }

    /// <summary>
    /// Removes the plot from whichever pool holds it, and FinishPlot also drops its in-progress
    /// entry.
    /// </summary>
    public void CastPlot(Plot_MultipleSeg p)
    {
        if (allAvailableSeqStory.Contains(p))
        {
            allAvailableSeqStory.Remove(p);
        }
        if (PriorSeqStory.Contains(p))
        {
            PriorSeqStory.Remove(p);
        }
        castedSeqStory.Add(p);
        Singleton<GameManager>.Instance.GameData.FinishPlot(p.Index);
    }

    /// <summary>
    /// Each listed id costs one unit through RemoveItem and shows a red loss message with the
    /// item's Name.
    /// </summary>
    void LostNecessaryItem(Plot_SingleSeg p)
    {
        if (p.triggerCondition.necessaryItem != null && p.triggerCondition.necessaryItem.Count > 0)
        {
            foreach (string itemId in p.triggerCondition.necessaryItem)
            {
                Singleton<GameManager>.Instance.GameData.RemoveItem(itemId, 1);
                WarningMsgManager.Instance.ShowMsg("失去物品: " + Singleton<DataBaseAccess>.Instance.AllItems[itemId].Name, WarningColor.Red);
            }
        }
    }
}
