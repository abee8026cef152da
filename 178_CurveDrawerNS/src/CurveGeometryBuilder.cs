/*
 * Turns Revit curves into pairs of start and end points, then into HelixToolkit line geometry or
 * Revit Line objects. GetLinesDependingOnStyle splits each curve. Solid style joins the
 * tessellation points one to the next. Dotted and dashed styles rebuild the curve as a
 * HermiteSpline and walk along it, emitting dashes with gaps between them. The Geometry3D builders
 * feed every pair from every curve into one LineBuilder, so the result is a single model, while
 * the Curve overload returns bound Revit lines instead.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using HelixToolkit.Wpf.SharpDX;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Helper for the creation of geometric models
/// </summary>
internal sealed class CurveGeometryBuilder : IGeometryBuilder
{
    public CurveGeometryBuilder()
    { }

    /// <summary>
    /// All curves share one LineBuilder, so segments from every curve end up in the same returned
    /// model.
    /// </summary>
    public Geometry3D BuildGeometry(IList<Curve> curves, GeometryKind geometryKind, double offset)
    {
        var lineBuilder = new LineBuilder();

        foreach (var curve in curves)
        {
            var lines = GetLinesDependingOnStyle(curve, geometryKind, offset);

            foreach ((var startPoint, var endPoint) in lines)
            {
                lineBuilder.AddLine(startPoint.ToVector3(), endPoint.ToVector3());
            }
        }

        var model = lineBuilder.ToLineGeometry3D(closed: false);
        return model;
    }

    /// <summary>
    /// Converts curves comes from Revit into separate lines for HelixToolkit
    /// </summary>
    /// <param name="curve">Curve to display on 3d</param>
    /// <param name="style">Code 3d view style</param>
    /// <returns>Collection of lines</returns>
    public IList<Curve> BuildGeometry(Curve curve, GeometryKind style, double offset = 1d)
    {
        var lines = GetLinesDependingOnStyle(curve, style, offset);
        var result = new List<Curve>();
        foreach (var line in lines)
        {
            (var starPoint, var endPoint) = line;
            // Pieces shorter than the fixed threshold are skipped rather than passed to
            // Line.CreateBound, so the result can hold fewer lines than there were segments, or
            // none.
            var lengthIsTooShort = starPoint.DistanceTo(endPoint) < 0.0032808398950131233;
            if (lengthIsTooShort) continue;

            result.Add(Line.CreateBound(starPoint, endPoint));
        }

        return result;
    }

    /// <summary>
    /// Segmentates curves comes from Revit into separated lines
    /// </summary>
    /// <returns>Collection of lines</returns>
    private IList<(XYZ, XYZ)> GetLinesDependingOnStyle(Curve curve, GeometryKind style, double offset = 1d)
    {
        switch (style)
        {
            case GeometryKind.SolidLine:
                return GetSolidLine(curve);
            case GeometryKind.DottedLine:
                // The offset scales every dash measure. With offset 1, the dotted style alternates
                // dashes of 15 and 15 and the dashed style alternates 15 and 3, each followed by a
                // gap of 5. With offset 2 these become 30, 30 or 6, and gaps of 10.
                return GetDottedLine(curve, length: 15 * offset, space: 5 * offset, width: 15 * offset);
            case GeometryKind.DashedLine:
                return GetDottedLine(curve, length: 15 * offset, space: 5 * offset, width: 3 * offset);
            // An unhandled style yields an empty list, so that curve contributes nothing.
            default:
                return new List<(XYZ, XYZ)>();
        }
    }

    private IList<(XYZ startPoint, XYZ endPoint)> GetSolidLine(Curve curve)
    {
        // A curve tessellated into 4 points gives 3 segments, and fewer than 2 points give none.
        var tessellation = curve.Tessellate();

        IList<(XYZ, XYZ)> lines = GetLinesFromPoints(tessellation);

        return lines;
    }

    public Geometry3D BuildSplineGeometry(IList<Curve> curves, double offset)
    {
        LineBuilder lineBuilder = new LineBuilder();

        // Curves whose spline could not be built come back as null and are filtered out, so they
        // are left out of the model.
        var splines = curves.Select(GetHermiteSpline).Where(spline => spline != null).ToList();

        foreach (var spline in splines)
        {
            // This uses the two-measure overload: every dash is the same length and every gap the
            // same space, with no alternating width.
            var lines = GetDottedLine(spline, 15 * offset, 5 * offset);
            foreach ((var startPoint, var endPoint) in lines)
            {
                lineBuilder.AddLine(startPoint.ToVector3(), endPoint.ToVector3());
            }
        }

        var model = lineBuilder.ToLineGeometry3D(closed: false);
        return model;
    }

    private HermiteSpline GetHermiteSpline(Curve curve)
    {
        IList<XYZ> tessellation = curve.Tessellate();
        // Any exception from HermiteSpline.Create is turned into null, and callers filter or check
        // for it.
        try
        {
            var spline = HermiteSpline.Create(tessellation, false);
            return spline;
        }
        catch
        {
            return null;
        }
    }

    private IList<(XYZ startPoint, XYZ endPoint)> GetDottedLine(Curve curve, double length, double space)
    {
        // The curve is rebuilt as a spline, so its Length, end points and Evaluate drive the walk;
        // a spline passed in is tessellated again.
        var spline = GetHermiteSpline(curve);
        var firstPoint = spline.GetEndPoint(0);
        var distance = 0.0;

        var points = new List<(XYZ, XYZ)>();

        while (true)
        {
            var isOutOfCurve = distance > spline.Length;
            if (isOutOfCurve) break;

            var nextDistance = distance + length;
            // When the next dash would pass the end, the final dash is cut at the spline's end
            // point, so it can be shorter than length.
            var exceededDistance = nextDistance > spline.Length;
            if (exceededDistance) // if that exceeded
            {
                points.Add((firstPoint, spline.GetEndPoint(1)));
                break;
            }
            
            // Passing false to Evaluate gives it the raw, non-normalized parameter, on the same
            // scale that distance is compared to Length.
            var secondPoint = spline.Evaluate(nextDistance, false);

            points.Add((firstPoint, secondPoint));
            distance += length + space;
            firstPoint = spline.Evaluate(distance, false);
        }

        return points;
    }

    private IList<(XYZ startPoint, XYZ endPoint)> GetDottedLine(Curve curve, double length, double space, double width)
    {
        var spline = GetHermiteSpline(curve);
        // A spline that fails to build yields no segments.
        if (spline == null) return new List<(XYZ, XYZ)>();
        var firstPoint = spline.GetEndPoint(0);
        var distance = 0.0;

        var points = new List<(XYZ, XYZ)>();
        int number = -1;
        while (true)
        {
            number++;
            var isOutOfCurve = distance > spline.Length;
            if (isOutOfCurve) break;

            // Even-numbered dashes use length and odd ones use width. For example, with length 15,
            // width 3, space 5 and a Length of 30, the dashes run 0–15 and 20–23. At 28 the next
            // end would be 43, which is past 30, so the last dash runs from 28 to the end.
            var currentLength = number % 2 == 0 ? length : width;
            var nextDistance = distance + currentLength;
            var exceededDistance = nextDistance > spline.Length;
            if (exceededDistance) // if that exceeded
            {
                points.Add((firstPoint, spline.GetEndPoint(1)));
                break;
            }

            var secondPoint = spline.Evaluate(nextDistance, false);

            points.Add((firstPoint, secondPoint));
            distance += currentLength + space;
            firstPoint = spline.Evaluate(distance, false);
        }

        return points;
    }

    private IList<(XYZ startPoint, XYZ endPoint)> GetLinesFromPoints(IList<XYZ> points)
    {
        var lines = new List<(XYZ, XYZ)>();
        int count = 0;
        // With an empty list or a single point, Count − 1 is at most 0, so the loop is skipped and
        // no segments are returned.
        while (count < points.Count - 1)
        {
            lines.Add(new(points[count], points[count + 1]));
            count++;
        }

        return lines;
    }
}
