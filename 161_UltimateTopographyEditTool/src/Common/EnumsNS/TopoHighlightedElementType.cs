namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// Kind of highlighted item.
    /// </summary>
    internal enum TopoHighlightedElementType
    {
        Point = 0,
        Line = 1,
        Invalid = 2,
        DirshapeElement = 3,
        GeometryHighlightElement = 4,
        OverridableElement = 5
    }
}
