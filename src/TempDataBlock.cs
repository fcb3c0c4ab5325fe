/*
 * Serializable data that starts at day 1 and plot segment 1 with an empty visited list, plus the
 * encounter flag that explore rewards read.
 */
using System.Collections.Generic;

[System.Serializable]
public class TempDataBlock
{

    public int startDay = 1;
    public List<WindowType> visitedWindow = new List<WindowType>();
    public int currentMainPlotSeg = 1;
    public bool IsMetEnemy;

    public TempDataBlock()
    {
        startDay = 1;
        currentMainPlotSeg = 1;
        visitedWindow.Clear();

    }

}
