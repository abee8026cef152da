namespace ColorAnalyseCommonSchemas.Resources
{
    /// <summary>
    /// Plain texts of the colour analysis (the first commit holds no values for them: each stands for itself).
    /// </summary>
    public static class SimpleStrings
    {
        public const string NotSupportedAnalysType = "NotSupportedAnalysType";
    }
}
