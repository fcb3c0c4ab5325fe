/// <summary>
/// Fixed texts shared by the UI.
/// </summary>
public static class Const
{
    /// <summary>
    /// Shown names of the stats, indexed by StatType. Each opens the size tag that the tooltip
    /// closes after the stack count.
    /// </summary>
    public static readonly string[] allStatsName =
    {
        "<size=24>虚弱", "<size=24>强壮", "<size=24>饱腹", "<size=24>勇气", "<size=24>精力充沛", "<size=24>中毒", "<size=24>护盾"
    };
}
