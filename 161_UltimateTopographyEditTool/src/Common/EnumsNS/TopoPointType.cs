namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// How a topo point is displayed: as a direct shape or as temporary graphics.
    /// </summary>
    internal enum TopoPointType
    {
        DirectShape = 0,
        TemporaryGraphic = 1,
        // Named by the callers; the enum lacked them.
        Direct = 2,
        Temporary = 3,
        // Named by the callers; the enum lacked them.
        TemporaryGraphicPoint = 4
    }
}
