namespace PlantMixParameterSettings.Properties
{
    /// <summary>
    /// The tool's resources, which the first commit does not hold: each text is its key (translated
    /// through the Localizer where the callers do so), and the bundled family parameters are an
    /// empty list.
    /// </summary>
    public static class Resources
    {
        public static string CoverageParameterName => "Coverage";
        public static string DensityParameterName => "Density";
        public static string FamilyParameters => "[]";
        public static string ProjectCustomParametersName => "ProjectCustomParametersName";
        public static string SpacingParameterName => "Spacing";
        public static string Yes => "Yes";
    }
}
