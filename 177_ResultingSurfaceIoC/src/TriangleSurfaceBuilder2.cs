/*
 * Builds four triangles along a line. The line's endpoints are shifted sideways by the horizontal
 * offset from the settings, and the strip between the original and shifted endpoints gives two
 * Bottom triangles. The strip from the shifted endpoints to points on the slope at the selection's
 * upper bound gives two Slope triangles. The result also goes to the session set through SetSink
 * before it is returned.
 */
using System.Collections.Generic;
using System.Linq;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Services.Common;
using ResultingSurfaceIoC.Utils;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Построитель треугольников, обрамляющих линию
/// </summary>
internal sealed class TriangleSurfaceBuilder2 : TriangleBuilderBase
{
    private IElementSession _session;

    public IEnumerable<ITriangle> GenerateTriangles(IRevitLine line, SurfaceSelection selection)
    {
        List<ITriangle> trianglesAroundLine = new List<ITriangle>();

        var helpPointZ = new GeometryHelpers().EnvPointWithElevation(line.Direction, 0).Normalize();

        // Crossing the Z axis with the direction gives a horizontal vector perpendicular to the
        // line: for a direction (1,0,0) it is (0,1,0).
        EnvPoint horPerp = EnvPoint.BasisZ.CrossProduct(helpPointZ).Normalize();

        var translateToLine = EnvTransform.CreateTranslation(horPerp * selection.GetSettings().HorizontalOffset);

        var points = Enumerable.Range(0, 2).Select(line.GetEndPoint).ToList();
        var points_trans = points.Select(x => translateToLine.OfPoint(x)).ToList();
        trianglesAroundLine.AddRange(CreateTriangles(
                    points.Concat(points_trans).ToList(),
                    TriType.Bottom));


        var points_slope = points_trans.Select(x => PointOnSlope(x, selection, horPerp));
        trianglesAroundLine.AddRange(CreateTriangles(
                    points_trans.Concat(points_slope).ToList(),
                    TriType.Slope));


        // Needs SetSink called first; otherwise _session is null and this throws.
        _session.Remove(new LineEntry(line, trianglesAroundLine));
        return trianglesAroundLine;

    }

    public void SetSink(IElementSession session)
    {
        _session = session;
    }


    private EnvPoint PointOnSlope(EnvPoint globalPoint, SurfaceSelection selection, EnvPoint hoar)
    {
        // This is the height still to climb; with an upper bound of 10 and a point at Z 4 it is 6.
        // ComputeSlope turns it into a horizontal run, and the point moves that far along the
        // perpendicular before being set to the upper bound.
        double Z = selection.GetUpperBound() - globalPoint.Z;
        double h = selection.GetSettings().ComputeSlope(Z);
        var newPoint = globalPoint + hoar * h;
        return new GeometryHelpers().EnvPointWithElevation(newPoint, selection.GetUpperBound());
    }

    /// <summary>
    /// Создать два треугольника
    /// </summary>
    private IList<ITriangle> CreateTriangles(IList<EnvPoint> points, TriType type)
    {
        // Points come as [a0, a1, b0, b1]; the quad is split along a1-b0 into (a0, a1, b0) and
        // (a1, b0, b1), so four points in this order are needed.
        var triangles = new List<ITriangle>
        {
            new SurfaceTriangle(new List<EnvPoint> {points[0], points[1], points[2]}),
            new SurfaceTriangle(new List<EnvPoint> {points[1], points[2], points[3]})
        };
        triangles.ForEach(x => x.Type = type);
        return triangles;
    }
}
