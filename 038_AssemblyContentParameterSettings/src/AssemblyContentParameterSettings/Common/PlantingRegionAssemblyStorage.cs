namespace AssemblyContentParameterSettings.Common
{
    /// <summary>
    /// The storage that the planting region tool (TreeAreaOutline) writes on an assembly: the map of
    /// its planting regions (field Constants.EntityFullName).
    /// </summary>
    public static class PlantingRegionAssemblyStorage
    {
        public const string ASMBLPARAMETERSTORAGEGUID_2020 = "c1d8a4f6-2b9e-4c37-8e05-6f4a2d9b7c31";
    }
}
