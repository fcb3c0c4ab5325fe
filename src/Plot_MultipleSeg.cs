/*
 * Stores a plot name index with an ordered list of single plot segments as an asset.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Plot_MultiSeg", menuName = "ScriptableObjects/Plot/Plot_MultiSeg")]
public class Plot_MultipleSeg : ScriptableObject
{
    public PlotName Index;
    public List<Plot_SingleSeg> stories;
}
