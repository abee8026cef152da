namespace EnvParametersForToposolid.Updaters
{
    /// <summary>
    /// Field names of the toposolid calculation storage (EnvTopoCalculationStorage).
    /// </summary>
    internal static class FieldNames
    {
        public const string ExistingTopoId = "ExistingTopoId";
    }
}
