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
}
