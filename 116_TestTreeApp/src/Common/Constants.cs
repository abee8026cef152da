namespace TestTreeApp.Common
{
    /// <summary>
    /// The updaters' ids, the field names they read, the connection kind that marks a line
    /// scatter group, and the keys of their messages (translated through the language file).
    /// </summary>
    public static class Constants
    {
        public const string DeleteSplineUpdaterGuid = "4ECBF3F9-F59C-4FD0-9BA1-600A3E53AC97";
        public const string DuplicateViewUpdaterGuid = "A128D360-EB8D-4DDE-A200-D05B15847AC1";

        // The plant's map of its connection lines (new plant storage).
        public const string PlantStorage = "plantIdAndSplIds";
        // The line's map of its plants (new spline storage).
        public const string LineStorage = "treesIdsAndOrdInds";
        // The kind of connection an assembly holds (line scatter assembly storage).
        public const string HasTreeLineConnection = "catsID";
        public const string DefaultStringValue = "";

        // The connection kind of a line scatter group.
        public const string STRING_NUMBER_1 = "LineScatter";
        public const string STRING_NULL = "";

        public const string MessageTextDeleteSpline = "MessageTextDeleteSpline";
        public const string MessageDisassemble = "MessageDisassemble";
    }
}
