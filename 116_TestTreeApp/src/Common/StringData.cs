namespace TestTreeApp.Common
{
    /// <summary>
    /// The field names that the plant and line updates read.
    /// </summary>
    public static class StringData
    {
        // New plant storage: the plant's map of its lines and its stored position.
        public const string plantGroupTrees = "plantIdAndSplIds";
        public const string plantWorkPoint = "plantCoords";
        // New spline storage: the line's map of its plants and its stored start point.
        public const string plantSplineArrayDic = "treesIdsAndOrdInds";
        public const string plantSplineIntKey = "endSpltCoords";
    }
}
