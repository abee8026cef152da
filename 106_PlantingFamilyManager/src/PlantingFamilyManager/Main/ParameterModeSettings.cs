namespace PlantingFamilyManager.Main
{
    /// <summary>
    /// Names of the two synthetic rows that ParametersBL adds after the family's own parameters
    /// (the type mark and the type name of a new type).
    /// </summary>
    public static class ParameterModeSettings
    {
        public const string TYPE_PARAMETER_NAME = "Type Mark";
        public const string TYPE_NAME_PARAMETER_NAME = "Type Name";
    }
}
