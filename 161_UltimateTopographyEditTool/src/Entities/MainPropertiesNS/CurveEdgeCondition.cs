namespace UltimateTopographyEditTool
{
    /// <summary>
    /// The toposolid's curved edge condition as its properties keep it; Unknown is what a missing
    /// or zero parameter value reads as (so it is not 0).
    /// </summary>
    internal enum CurveEdgeCondition
    {
        Unknown = -1
    }
}
