using HomogeneousPoint = Point2; // 068's Point2 (X, Y, weight, break flag), the same point
using System.Collections.Generic;

internal sealed partial class DelaunayMesher
{
    /// <summary>
    /// What QuadtreeIndex.GetDebugInfo gathers from the point index: node and element totals, the
    /// deepest level reached and how many nodes hold each element count.
    /// </summary>
    public sealed class QuadtreeDebugInfo
    {
        public int TotalNodes { get; set; }
        public int TotalElements { get; set; }
        public int MaxDepthReached { get; set; }
        public Dictionary<int, int> ElementCountHistogram { get; set; }
    }

    /// <summary>
    /// The angle at current between the sides to previous and to next, in radians (0 to pi).
    /// </summary>
    private static double ComputeAngle(HomogeneousPoint previous, HomogeneousPoint current, HomogeneousPoint next)
    {
        double ax = previous.X - current.X, ay = previous.Y - current.Y;
        double bx = next.X - current.X, by = next.Y - current.Y;
        return System.Math.Atan2(System.Math.Abs(ax * by - ay * bx), ax * bx + ay * by);
    }
}
