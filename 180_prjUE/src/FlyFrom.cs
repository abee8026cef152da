namespace prjUE
{
    /// <summary>
    /// The number of decimals that point comparisons round to.
    /// </summary>
    internal static class FlyFrom
    {
        /// <summary>The default of mFunction.XYCompare: ten decimals.</summary>
        public const int Center = 10;
    }
}
