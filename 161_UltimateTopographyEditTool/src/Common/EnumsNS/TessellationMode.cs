namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// Tessellation precision: accurate or rough.
    /// </summary>
    internal enum TessellationMode
    {
        Accurate = 0,
        Rough = 1
    }
}
