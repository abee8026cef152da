namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// How creation finishes: new element, modify existing, or neither.
    /// </summary>
    internal enum FinishCreationType
    {
        CreateNew = 0,
        Modify = 1,
        None = 2
    }
}
