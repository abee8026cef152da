namespace TestTreeApp.Common
{
    using AsmblStorage = AssemblyContentParameterSettings.Common;

    /// <summary>
    /// The storages' GUIDs and schema names. The tree connection tool's own older layouts (spline,
    /// plant) have their GUIDs here; the assembly, line and area scatter, planting region and
    /// assembly content settings storages are the ones the assembly content settings read, under
    /// the same GUIDs.
    /// </summary>
    public static partial class StorageUtils
    {
        public const string SPLINESTORAGEGUID = "d2f6b1a4-7c39-4e85-9b0d-5a1e3c7f2b68";
        public const string PLANTSTORAGEGUID = "8e4c2a91-3b6d-4f70-a5c8-1d9e7b3f6a24";
        public const string ASSEMBLYSTORAGEGUID = AsmblStorage.StorageUtils.ASMBLPARAMETERSTORAGEGUID;
        public const string LINESCATTERASSEMBLYSTORAGEGUID = AsmblStorage.LineScatterAsmblStorage.ASMBLPARAMETERSTORAGEGUID_2020;
        public const string AREASCATTERASSEMBLYSTORAGEGUID = AsmblStorage.AreaScatterAsmblStorage.ASMBLPARAMETERSTORAGEGUID_2020;
        public const string PLANTINGREGIONASSEMBLYSTORAGEGUID = AsmblStorage.PlantingRegionAssemblyStorage.ASMBLPARAMETERSTORAGEGUID_2020;
        public const string PLANTINGREGIONSTORAGEGUID = AsmblStorage.PlantingRegionStorage.ASMBLPARAMETERSTORAGEGUID_2020;
        public const string ASSEMBLYCONTENTSETTINGS = AsmblStorage.StorageUtils.ASMBLPARAMETERSTORAGEGUID_2024;

        public const string SPLINESTORAGENAME = "TreeConnectionSpline";
        public const string PLANTNAME = "TreeConnectionPlant";
        public const string ASSEMBLYNAME = "TreeConnectionAssembly";
        public const string LINESCATTERASSEMBLYNAME = "LineScatterAssembly";
        public const string NEWPLANTNAME = "TreeConnectionNewPlant";
    }
}
