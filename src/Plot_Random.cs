/*
 * Asset variant of a single plot segment that also carries a plot name index.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Plot_Random", menuName = "ScriptableObjects/Plot/Plot_Random")]
public class Plot_Random : Plot_SingleSeg
{
    public PlotName Index;
}
