namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// Whether a sketch is modified or created new.
    /// </summary>
    internal enum SketchCreationType
    {
        Modify = 0,
        CreateNew = 1,
        // Named by the callers; the enum lacked them.
        Mod = 2,
        New = 3
    }
}
