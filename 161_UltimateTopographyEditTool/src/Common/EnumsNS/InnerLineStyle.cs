namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// Line styles for drawn preview lines; the only public enum among these.
    /// </summary>
    public enum InnerLineStyle
    {
        Sketch = 0,
        Move = 1,
        Highlight = 2,
        Crease = 3,
        PrehighlightCrease = 4,
        HiddenLine = 5
    }
}
