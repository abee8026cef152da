/*
 * Holds selected curve or point geometry with a modify action and turns it into points raised by a
 * fixed height. GetPoints tessellates each curve and takes each point's coordinate. It then moves
 * every point up through a translation built once in the constructor, and other geometry adds no
 * points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.SurfaceFromEdgeNS.Misc;

internal class SelectionResult
{
    private Transform _transform;

    public IList<GeometryObject> Geometry { get; }
    public ModifyAction Action { get; }
    public bool SavePointsToHistory { get; }
    /// <summary>
    /// An empty selection, such as the one GetInvalid produces, counts as invalid.
    /// </summary>
    public bool IsValid => Geometry.Any();

    public SelectionResult(IList<GeometryObject> geometry, ModifyAction action, double addHeight, bool savePointsToHistory)
    {
        Geometry = geometry;
        _transform = Transform.CreateTranslation(XYZ.BasisZ * addHeight);
        SavePointsToHistory = savePointsToHistory;
        Action = action;
    }

    public static SelectionResult GetInvalid()
        => new(new List<GeometryObject>(), ModifyAction.Ignore, 0, false);

    public IList<XYZ> GetPoints()
        => Geometry.SelectMany(GetPointsFromGeometryObject).Select(_transform.OfPoint)
            .ToList();

    private IList<XYZ> GetPointsFromGeometryObject(GeometryObject geometryObject)
    {
        if (geometryObject is Curve curve)
            return GetPointsFromCurve(curve);
        if (geometryObject is Point point)
            return GetPointsFromPoint(point);

        return new List<XYZ>();
    }

    private IList<XYZ> GetPointsFromPoint(Point point)
        => new List<XYZ> { point.Coord };

    private IList<XYZ> GetPointsFromCurve(Curve curve)
    {
        if (curve is Line line)
            return TessellateLine(line);
        return curve.Tessellate();
    }

    /// <summary>
    /// Lines shorter than 35 use the built-in tessellation, while longer ones get evenly spaced
    /// points, so a line of length 100 yields 11 points, 10 units apart.
    /// </summary>
    private IList<XYZ> TessellateLine(Line line)
    {
        if (line.Length < 35)
            return line.Tessellate();

        // Uses normalized parameters 0, 0.1, …, 0.9, and the end point is appended separately.
        var points = Enumerable.Range(0, 10)
            .Select(s => line.Evaluate(s * (1.0 / 10), true))
            .ToList();

        points.Add(line.GetEndPoint(1));

        return points;
    }
}
