namespace ML.Entities.IsogypsumNotes
{
    /// <summary>
    /// Elevation bases that are a base point rather than a level; the ribbon reads the stored base
    /// under the same names.
    /// </summary>
    public static class OriginNames
    {
        public const string ProjectBasePoint = "ProjectBasePoint";

        public const string SurveyPoint = "SurveyPoint";
    }
}
