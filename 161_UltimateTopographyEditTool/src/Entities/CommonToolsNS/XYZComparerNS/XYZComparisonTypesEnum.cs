namespace UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS
{
    /// <summary>
    /// Tolerances the point comparer is given for each kind of comparison.
    /// </summary>
    internal static class XYZComparisonTypesEnum
    {
        /// <summary>
        /// Points compared in plan: the comparer's default tolerance.
        /// </summary>
        public const double XY = 0.001;
    }
}
