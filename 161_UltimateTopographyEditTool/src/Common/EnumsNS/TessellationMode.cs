namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// Tessellation precision: accurate or rough.
    /// </summary>
    internal enum TessellationMode
    {
        Accurate = 0,
        Rough = 1,
        // Named by the callers; the enum lacked them.
        OnlyPoints = 2,
        Precise = 3
    }
}
