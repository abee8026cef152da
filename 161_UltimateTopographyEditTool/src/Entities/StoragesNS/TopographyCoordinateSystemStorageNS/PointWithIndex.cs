/*
 * Holds a point, its integer index, and the result of SetElevation(0) on that point, which is
 * computed once in the constructor.
 */
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.StoragesNS.TopographyCoordinateSystemStorageNS;

internal class PointWithIndex
{
    public PointWithIndex(XYZ point, int index)
    {
        Point = point;
        FlatPoint = point.SetElevation(0);
        Index = index;
    }

    public XYZ Point { get; }
    public int Index { get; }
    public XYZ FlatPoint { get; }
}
