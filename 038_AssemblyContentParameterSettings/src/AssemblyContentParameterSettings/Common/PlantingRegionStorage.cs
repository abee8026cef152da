namespace AssemblyContentParameterSettings.Common
{
    /// <summary>
    /// The storage that the planting region tool (TreeAreaOutline) writes on a planting region: which
    /// name its comment takes (field Constants.FieldName).
    /// </summary>
    public static class PlantingRegionStorage
    {
        public const string ASMBLPARAMETERSTORAGEGUID_2020 = "e5a7c2b9-4d16-48f3-a9c0-1b8e6f3d2a47";
    }
}
