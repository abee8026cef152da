/*
 * Holds geometry objects with a kind and a solid flag, and turns them into points raised by a
 * fixed elevation. GetTransformedPoints flattens each object into points (a point's coordinate, a
 * curve's tessellation, or samples along a line) and applies a Z translation built once in the
 * constructor.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using CurveDrawerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class GeometryPointSet
{
    private readonly IList<GeometryObject> _geometryObject;
    private readonly GeometryKind _geometryKind;
    private readonly bool _solidFlag;
    private Transform _transform;

    public GeometryPointSet(IList<GeometryObject> geometryObjects, GeometryKind geometryKind,
        double elevation, bool solidFlag)
    {
        _geometryObject = geometryObjects;
        _geometryKind = geometryKind;
        // Elevation 3 moves (1, 2, 0) to (1, 2, 3).
        _transform = Transform.CreateTranslation(XYZ.BasisZ * elevation);
        _solidFlag = solidFlag;
    }


    public IList<GeometryObject> GetGeometryObjects()
    {
        return _geometryObject;
    }

    public GeometryKind GetGeometryKind()
    {
        return _geometryKind;
    }

    public bool GetSolidFlag()
    {
        return _solidFlag;
    }

    /// <summary>
    /// True when any object is present, even if none of them yields points.
    /// </summary>
    public bool IsValid => GetGeometryObjects().Any();

    public static GeometryPointSet CreateEmpty() =>
        new GeometryPointSet(new List<GeometryObject>(), default(GeometryKind), 0, false);

    public IList<XYZ> GetTransformedPoints() => GetGeometryObjects().SelectMany(GetPoints).Select(_transform.OfPoint).ToList();

    private IList<XYZ> GetPoints(GeometryObject geometry)
    {
        switch (geometry)
        {
            case Curve curve:
                return GetPoints(curve);
            case Point point:
                return GetPoints(point);
            default:
                // Geometry that is neither a curve nor a point contributes no points.
                return new List<XYZ>();
        }
    }

    private IList<XYZ> GetPoints(Point point)
    {
        return new List<XYZ> { point.Coord };
    }

    private IList<XYZ> GetPoints(Curve curve)
    {
        switch (curve)
        {
            case Line line:
                return GetPoints(line);
            default:
                return curve.Tessellate();
        }
    }

    private IList<XYZ> GetPoints(Line line)
    {
        // Shorter lines keep their tessellation. Longer ones are sampled at ten equal steps plus
        // the end point, giving 11 points: a line from x = 0 to x = 10 yields x = 0, 1, …, 9 and
        // 10.
        const double limit = 5.74712643678161;
        if (line.Length < limit)
            return line.Tessellate();
        var points = Enumerable.Range(0, 10)
            .Select(i => line.GetEndPoint(0) + (line.GetEndPoint(1) - line.GetEndPoint(0)) * 0.1 * i).ToList();
        points.Add(line.GetEndPoint(1));
        return points;
    }
}
