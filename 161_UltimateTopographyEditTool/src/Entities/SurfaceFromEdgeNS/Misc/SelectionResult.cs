/*
 * Wraps geometry picked for a surface edit together with a ModifyAction, a flag for saving to
 * history, and a vertical offset. GetPoints flattens the geometry into points: a curve becomes its
 * tessellation, a Point becomes its coordinate, and any other geometry kind adds nothing. Every
 * point is then lifted by the offset. GetInvalid gives an empty result whose IsValid is false.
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

    public SelectionResult(IList<GeometryObject> geometry, ModifyAction action, double addHeight,
        bool savePointsToHistory)
    {
        Geometry = geometry;
        Action = action;
        // The translation is built once here and applied to each point in GetPoints. With
        // addHeight 2, for example, (1, 1, 0) becomes (1, 1, 2).
        _transform = Transform.CreateTranslation(XYZ.BasisZ * addHeight);
        SavePointsToHistory = savePointsToHistory;
    }

    public IList<GeometryObject> Geometry { get; }
    public ModifyAction Action { get; }

    public bool SavePointsToHistory { get; }

    public bool IsValid => Geometry.Any();

    public static SelectionResult GetInvalid()
    {
        return new SelectionResult(new List<GeometryObject>(), ModifyAction.Insert, 0, false);
    }

    public IList<XYZ> GetPoints()
    {
        return Geometry.SelectMany(GetPointsFromGeometryObject)
            .Select(_transform.OfPoint)
            .ToList();
    }

    private IList<XYZ> GetPointsFromGeometryObject(GeometryObject geometryObject)
    {
        return geometryObject switch
        {
            Curve curve => GetPointsFromCurve(curve),
            Point point => GetPointsFromPoint(point),
            _ => new List<XYZ>()
        };
    }

    private IList<XYZ> GetPointsFromPoint(Point point)
    {
        return new List<XYZ> { point.Coord };
    }

    private IList<XYZ> GetPointsFromCurve(Curve curve)
    {
        return curve is Line line
            ? TessellateLine(line)
            : curve.Tessellate();
    }

    private IList<XYZ> TessellateLine(Line line)
    {
        // Long lines get 11 evenly spaced points: normalized parameters 0, 0.1 up to 0.9, plus the
        // end point. A line of length 20 therefore yields a point every 2 units.
        if (line.Length >= 18)
        {
            var points = Enumerable.Range(0, 10)
                .Select(s => line.Evaluate(s * (1.0 / 10), true)).ToList();

            points.Add(line.GetEndPoint(1));
            return points;
        }

        return line.Tessellate();
    }
}
