namespace ML.Services.Implementation
{
    /// <summary>
    /// The set-elevation cut line tool's updater (its id as 084's copy of the tool gives it) and the
    /// command it posts again after each cut line.
    /// </summary>
    public static class RevitIsogypsumsModLinesSetElevation_TextConstants
    {
        public static string RevitIsogypsumElevationTagsClass_ModName => LoadTexst.Instance.GetLangValue(nameof(RevitIsogypsumElevationTagsClass_ModName));

        public static string RevitIsogypsumElevationTagsClass_AddInf => LoadTexst.Instance.GetLangValue(nameof(RevitIsogypsumElevationTagsClass_AddInf));

        public const string RevitIsogypsumElevationTagsClass_Guid = "9d160147-cf4a-49c8-98c8-2ddcc80487c7";

        public const string ID_RIBBON_SET_ELEVATION = "ID_VIEW_SWITCH_WINDOWS";
    }
}
