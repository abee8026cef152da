namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidSketchIntersectorNS
{
    /// <summary>
    /// The intersector's lengths, in feet (the host's internal unit).
    /// </summary>
    internal partial class ToposolidSketchIntersector
    {
        /// <summary>
        /// How far the extrusion reaches below the lowest and above the highest edge.
        /// </summary>
        private const double Tolerance = 1.0;

        /// <summary>
        /// The search-box padding of the curve trees, and the gap under which arc parameters merge.
        /// </summary>
        private const double ComparisonTolerance = 0.75;

        /// <summary>
        /// One centimetre: crease pieces and hits closer than this to an end are dropped.
        /// </summary>
        private const double MinCreaseSplitStep = 0.0328084;

        /// <summary>
        /// Half a metre: intersection points closer than this are one.
        /// </summary>
        private const double DistinctTolerance = 3.28084 / 2;
    }
}
