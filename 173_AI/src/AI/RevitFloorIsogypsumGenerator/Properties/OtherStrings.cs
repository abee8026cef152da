namespace AI.RevitFloorIsogypsumGenerator.Properties
{
    /// <summary>
    /// Other texts of the generator (translated through Localizer); the first commit holds no texts for
    /// them, so each name stands for itself.
    /// </summary>
    public static class OtherStrings
    {
        public const string GENERATED = nameof(GENERATED);
    }
}
