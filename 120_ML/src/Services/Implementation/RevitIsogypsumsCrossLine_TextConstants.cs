namespace ML.Services.Implementation
{
    /// <summary>
    /// The cut line notes tool's updater (its id as 084's copy of the tool gives it) and the command it
    /// posts again after each cut line.
    /// </summary>
    public static class RevitIsogypsumsCrossLine_TextConstants
    {
        public static string RevitIsogypsumElevationCrossLineClass_ModName => LoadTexst.Instance.GetLangValue(nameof(RevitIsogypsumElevationCrossLineClass_ModName));

        public static string RevitIsogypsumElevationCrossLineClass_AddInf => LoadTexst.Instance.GetLangValue(nameof(RevitIsogypsumElevationCrossLineClass_AddInf));

        public const string RevitIsogypsumElevationCrossLineClass_Guid = "28e4f049-4c9c-4fb6-bb7f-3291bd552970";

        public const string ID_RIBBON_CROSSLINE = "ID_WALL_SWEEPS";
    }
}
