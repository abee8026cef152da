/*
 * Kinds of element the tool highlights: points, lines, direct shapes, geometry and overridable
 * elements, creases, edges, split lines, CAD and toposolids. Values run without gaps from 0 to 20.
 */
namespace UltimateTopographyEditTool.Common.EnumsNS
{
    internal enum TopoHighlightedElementType
    {
        Point = 0,
        Line = 1,
        Invalid = 2,
        DirshapeElement = 3,
        GeometryHighlightElement = 4,
        OverridableElement = 5,
        // Named by the callers; the enum lacked them.
        BlockedPoint = 6,
        CAD = 7,
        Crease = 8,
        Creases = 9,
        Curve = 10,
        Edge = 11,
        InCanvasControl = 12,
        InsertLine = 13,
        NewPoints = 14,
        None = 15,
        SlopePath = 16,
        SplitLine = 17,
        SplitLineElement = 18,
        TopoPoint = 19,
        Toposolid = 20
    }
}
