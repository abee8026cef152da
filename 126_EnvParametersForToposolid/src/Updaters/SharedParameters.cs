using System;
using EnvParametersForToposolid.ParameterUtils;

namespace EnvParametersForToposolid.Updaters
{
    /// <summary>
    /// The earthwork shared parameters under the names the created-phase updater reads them by;
    /// each points at a GUID that ParametersBL creates, in the order the other updaters use them.
    /// </summary>
    internal static class SharedParameters
    {
        public static readonly Guid FromLevel = new Guid(ParametersBL.EARTHWORKNETGUID);
        public static readonly Guid FromTopo = new Guid(ParametersBL.EARTHWORKCUTGUID);
        public static readonly Guid IsFirstPhase = new Guid(ParametersBL.CALCULATEEARTHWORKSGUID);
        public static readonly Guid Startdate = new Guid(ParametersBL.CALCULATEEARTHWORKSGUID);
        public static readonly Guid ToLevel = new Guid(ParametersBL.EARTHWORKFILLGUID);
        public static readonly Guid ToTopo = new Guid(ParametersBL.WARNINGEARTHWORKCALCULATIONGUID);
    }
}
