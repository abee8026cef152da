namespace EnvParametersForToposolid.Updaters
{
    /// <summary>
    /// The earthwork shared parameters under the names the geometry updater reads them by; each
    /// points at the GUID that ParametersBL creates for the same place in CalculateItem.
    /// </summary>
    internal static class ParameterNames
    {
        public const string EnvToolAreaParName = ParameterUtils.ParametersBL.EARTHWORKNETGUID;
        public const string EnvToolBasementGuidParName = ParameterUtils.ParametersBL.WARNINGEARTHWORKCALCULATIONGUID;
        public const string EnvToolCalculationModeParName = ParameterUtils.ParametersBL.CALCULATEEARTHWORKSGUID;
        public const string EnvToolExistingTopoGuidParName = ParameterUtils.ParametersBL.EARTHWORKCUTGUID;
        public const string EnvToolOldAreaParName = ParameterUtils.ParametersBL.EARTHWORKFILLGUID;
    }
}
