namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// Whether a sketch is modified or created new.
    /// </summary>
    internal enum SketchCreationType
    {
        Modify = 0,
        CreateNew = 1
    }
}
