/*
 * Keeps a point together with its index and a copy made by GeomUtils.SetElevation with elevation
 * 0, all built once in the constructor.
 */
using System;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.StoragesNS.TopographyCoordinateSystemStorageNS;

internal class PointWithIndex
{
    public XYZ Point { get; private set; }
    public int Index { get; private set; }
    public XYZ FlatPoint { get; private set; }

    public PointWithIndex(XYZ point, int index)
    {
        Point = point;
        FlatPoint = GeomUtils.SetElevation(point, 0);
        Index = index;
    }
}
