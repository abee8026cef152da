namespace EnvironmentTextBox
{
    /// <summary>
    /// The translation keys of the text box's captions that the alignment creator's cross-section
    /// panel shows; each key is its own name, so LocalizationHelper.Translate finds it in the
    /// translation file.
    /// </summary>
    public static class Names
    {
        public const string EnvironmentTextBox_Crossslope = nameof(EnvironmentTextBox_Crossslope);
        public const string EnvironmentTextBox_BreakPoint = nameof(EnvironmentTextBox_BreakPoint);
        public const string EnvironmentTextBox_AlignToEdge = nameof(EnvironmentTextBox_AlignToEdge);
        public const string EnvironmentTextBox_FoundFamilies = nameof(EnvironmentTextBox_FoundFamilies);
        public const string EnvironmentTextBox_ThereAreNoSuitableFamiliesInTheDrawing = nameof(EnvironmentTextBox_ThereAreNoSuitableFamiliesInTheDrawing);
    }
}
