namespace ML.Localization
{
    /// <summary>
    /// Captions of the set and check elevation tools, in the user's language; the first commit holds
    /// no texts for them, so each name stands for itself.
    /// </summary>
    public static class SelectOrCrossLines
    {
        public static string Get_ChainIsogypsumCrossLineTextNote_caption => LoadTexst.Instance.GetLangValue(nameof(Get_ChainIsogypsumCrossLineTextNote_caption));

        public static string Get_CheckIsogypsumElevationNote_caption => LoadTexst.Instance.GetLangValue(nameof(Get_CheckIsogypsumElevationNote_caption));

        public static string Get_SetIsogypsumElevationNote_caption => LoadTexst.Instance.GetLangValue(nameof(Get_SetIsogypsumElevationNote_caption));

        public static string Get_TaskDialog_caption => LoadTexst.Instance.GetLangValue(nameof(Get_TaskDialog_caption));

        public static string TaskDialogResult_SetIsogypsumElevation_MainInstruction => LoadTexst.Instance.GetLangValue(nameof(TaskDialogResult_SetIsogypsumElevation_MainInstruction));
    }
}
