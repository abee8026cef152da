namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// Kind of terrain element; Invalid marks an unusable one.
    /// </summary>
    internal enum TopoElemType
    {
        TopographySurface = 0,
        Toposolid = 1,
        Invalid = 2,
        Triangulation = 3,
        Topography = TopographySurface
    }
}
