namespace AssemblyContentParameterSettings.Common
{
    /// <summary>
    /// The storage that the line scatter tool writes on its assemblies.
    /// </summary>
    public static class LineScatterAsmblStorage
    {
        public const string ASMBLPARAMETERSTORAGEGUID_2020 = "3f0c6f5e-8a4d-4f0b-9a53-2b7c1e6d4a10";
    }
}
