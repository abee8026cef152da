/*
 * Builds small marker shapes out of Revit lines around a point, choosing the shape by CrossAxes
 * and sizing it by scale. Every line goes through CreateLine, which returns null when the line is
 * too short, and the nulls are filtered out. A marker can therefore come back empty, for example
 * when scale is 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Creates marker curves around a point
/// </summary>
internal sealed class CurveMarkerFactory
{
    public CurveMarkerFactory()
    { }

    public IList<Curve> CreateMarker(XYZ point, CrossAxes axes, double scale)
    {
        switch (axes)
        {
            case CrossAxes.HalfCross:
                return CreateHalfCross(point, scale);
            case CrossAxes.Arrow:
                return CreateArrow(point, scale);
            default:
                throw new ArgumentOutOfRangeException(StringCache.Get(1629211820), axes, null);
        }
    }

    private IList<Curve> CreateHalfCross(XYZ point, double scale)
    {
        // Makes one diagonal in the XY plane, centred on the point. It extends the unit (1,1,0)
        // direction times 10·scale each way, so its total length is 20·scale.
        var offset = new XYZ(1d, 1d, 0d).Normalize() * 10d * scale;
        var startPoint = point - offset;
        var endPoint = point + offset;

        return new List<Curve> { CreateLine(startPoint, endPoint) }
            .Where(curve => curve != null)
            .ToList();
    }

    private Line CreateLine(XYZ startPoint, XYZ endPoint)
    {
        var lengthIsTooShort = startPoint.DistanceTo(endPoint) < 0.0032808398950131233;
        if (lengthIsTooShort) return null;

        return Line.CreateBound(startPoint, endPoint);
    }

    private IList<Curve> CreateArrow(XYZ point, double scale)
    {
        // Two lines of length 15·scale run from the point back toward −X, opened 0.2 radians above
        // and below the X axis, so the arrowhead points along +X.
        var deltaX = Math.Cos(0.2) * 15d * scale;
        var deltaY = Math.Sin(0.2) * 15d * scale;
        var upperPoint = new XYZ(point.X - deltaX, point.Y + deltaY, point.Z);
        var lowerPoint = new XYZ(point.X - deltaX, point.Y - deltaY, point.Z);

        return new List<Curve> { CreateLine(point, upperPoint), CreateLine(point, lowerPoint) }
            .Where(curve => curve != null)
            .ToList();
    }
}
