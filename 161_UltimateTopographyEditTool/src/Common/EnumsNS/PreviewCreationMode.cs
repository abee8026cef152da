namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// Whether a preview is modified in place or rebuilt.
    /// </summary>
    internal enum PreviewCreationMode
    {
        Modify = 0,
        Rebuild = 1,
        // Named by the callers; the enum lacked them.
        AddApi = 2,
        New = 3,
        Sketch = 4
    }
}
