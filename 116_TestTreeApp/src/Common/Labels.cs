namespace TestTreeApp.Common
{
    /// <summary>
    /// The updaters' ids and the storage fields and values they use.
    /// </summary>
    public static class Labels
    {
        public const string AssemblyContentUpdaterGUID = "58bcf14f-88bb-46da-9ba5-2bd7999582bd";
        public const string AssemblyCreateUpdaterGUID = "bb16d693-04f9-4b15-820f-56f6a1023d6f";
        public const string DeleteElementUpdaterGUID = "5c0e8f3a-2d71-4b96-8e4a-b7f1c9d2a053";

        // The line's map of its plants and the line's start point (new spline storage).
        public const string GuidTrees = "treesIdsAndOrdInds";
        public const string GuidSpline = "endSpltCoords";
        // The connection kind an assembly holds (line scatter assembly storage).
        public const string LineTypeValueField = "catsID";
        // The connection kind written on an assembly whose plants were deleted.
        public const string LineScatterField = "Id";
        public const string DeleteShapeSeparator = ":";
    }
}
