namespace EnvParametersForToposolid.Updaters
{
    /// <summary>
    /// The earthwork shared parameters under the names the parameter-value updater reads them by;
    /// each points at the GUID that ParametersBL creates for the same place in CalculateItem.
    /// </summary>
    internal static class ParameterGetter
    {
        internal static class SharedParameterGuid
        {
            public const string Aggregate_Shrinkage = ParameterUtils.ParametersBL.EARTHWORKFILLGUID;
            public const string Aggregate_Swell = ParameterUtils.ParametersBL.EARTHWORKNETGUID;
            public const string Boolean_Override = ParameterUtils.ParametersBL.CALCULATEEARTHWORKSGUID;
            public const string Cut_Volume = ParameterUtils.ParametersBL.WARNINGEARTHWORKCALCULATIONGUID;
            public const string Fill_Volume = ParameterUtils.ParametersBL.CALCULATEEARTHWORKSGUID;
            public const string Load_Bearing_Temp = ParameterUtils.ParametersBL.EARTHWORKCUTGUID;
        }
    }
}
