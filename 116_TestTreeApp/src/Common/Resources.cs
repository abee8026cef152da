namespace TestTreeApp.Common
{
    /// <summary>
    /// The connection lines' field names, and the deletion dialog's text and transaction name.
    /// </summary>
    public static class Resources
    {
        // The plant's map of its connection lines (new plant storage).
        public const string FieldName_TreesList = "plantIdAndSplIds";
        // The line's map of its plants (new spline storage).
        public const string FieldName_LineStyleList = "treesIdsAndOrdInds";

        // {0} the message, {1} the number of lines.
        public const string DeleteMessage = "{0}: {1}";
        public const string DeleteSpline = "Delete connection lines";
    }
}
