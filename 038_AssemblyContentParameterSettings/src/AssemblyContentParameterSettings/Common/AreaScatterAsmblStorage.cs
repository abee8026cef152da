namespace AssemblyContentParameterSettings.Common
{
    /// <summary>
    /// The storage that the area scatter tool writes on its assemblies.
    /// </summary>
    public static class AreaScatterAsmblStorage
    {
        public const string ASMBLPARAMETERSTORAGEGUID_2020 = "7b2e9d41-56c3-4e8a-b1f7-0d9a3c5e8f22";
    }
}
