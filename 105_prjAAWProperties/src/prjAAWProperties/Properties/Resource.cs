namespace prjAAWProperties.Properties
{
    /// <summary>
    /// The tool's resources, which the first commit does not hold: each text is its key.
    /// </summary>
    public static class Resource
    {
        public static string FamilyName => "FamilyName";
        public static string FamilyName1 => "FamilyName1";
        public static string PickObjectPrompt => "PickObjectPrompt";
    }
}
