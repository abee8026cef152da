namespace AI.RevitFloorIsogypsumGenerator
{
    /// <summary>
    /// Texts of the options dialog's level list and pick prompt (translated through Localizer; the first
    /// commit holds no texts for them, so each name stands for itself) and the separator of a level's
    /// name and elevation.
    /// </summary>
    public static class Constants
    {
        public const string TextBlockEmptyLevel = nameof(TextBlockEmptyLevel);

        public const string TextBlockStandardLevel = nameof(TextBlockStandardLevel);

        public const string TextBlockActiveView = nameof(TextBlockActiveView);

        public const string ContentEmpty = nameof(ContentEmpty);

        public const string ContentLevel = nameof(ContentLevel);

        public const string SelectPrompt = nameof(SelectPrompt);

        public const string LevelElevation = " | ";
    }
}
