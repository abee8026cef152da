/*
 * Builds the triangles of a surface strip along one line in plan. Three quads are made from the
 * line's two end points, and each quad is split into two triangles. One quad is a bottom band 1/6
 * wide on one side of the line. One is a slope band, shifted along the normal by the settings'
 * horizontal offset. One is a backward slope that rises to the selection's upper bound. The tagged
 * triangles go to the session as one entry with the line, and are then returned.
 */
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Services.Common;
using ResultingSurfaceIoC.Utils;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;
using System.Collections.Generic;
using System.Linq;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class TriangleGenerator : TriangleBuilderBase
{
    /// <summary>
    /// This is null until SetSink runs, so SetSink must be called before GenerateTriangles.
    /// </summary>
    private IElementSession _sink;

    public IEnumerable<ITriangle> GenerateTriangles(IRevitLine line, SurfaceSelection selection)
    {
        var list = new List<ITriangle>();

        // The direction is flattened to zero elevation, so the cross product with the Z axis gives
        // a horizontal unit normal on the left of the line in plan. For example, direction (1,0,0)
        // gives normal (0,1,0).
        var normalDir = new GeometryHelpers().EnvPointWithElevation(line.Direction, 0d).Normalize();
        var normal = EnvPoint.BasisZ.CrossProduct(normalDir).Normalize();

        var offsetTransform = EnvTransform.CreateTranslation(normal * selection.GetSettings().HorizontalOffset);

        var surfacePoints = Enumerable.Range(0, 2).Select(line.GetEndPoint).ToList();
        // This is the bottom band's outer edge. AddLineData rebuilds the same points with its back
        // offset.
        var difSurfacePoints = surfacePoints.Select(x => x + normal.Negate() * (1.0 / 6.0)).ToList();

        list.AddRange(
            CreateTriangleFromRevitData(
                surfacePoints.Concat(difSurfacePoints).ToList(),
                TriType.Bottom));


        var topPoints = difSurfacePoints.Select(x => offsetTransform.OfPoint(x));
        list.AddRange(
            CreateTriangleFromRevitData(
                difSurfacePoints.Concat(topPoints).ToList(),
                TriType.Slope));

        list.AddRange(AddLineData(line, selection));

        // The line and every triangle made for it are passed together as one entry.
        _sink.Remove(new LineEntry(line, list));

        return list;
    }

    private IList<ITriangle> AddLineData(IRevitLine line, SurfaceSelection selection)
    {
        var leftSidePoints = Enumerable.Range(0, 2).Select(line.GetEndPoint).ToList();
        var normalDir = new GeometryHelpers().EnvPointWithElevation(line.Direction, 0d).Normalize();
        var backNormal = EnvPoint.BasisZ.CrossProduct(normalDir).Normalize().Negate();

        var backOffsetTransform = EnvTransform.CreateTranslation(backNormal * (1.0 / 6.0));


        var rightSidePoints = leftSidePoints.Select(x => backOffsetTransform.OfPoint(x)).ToList()
            .Select(x => Transfrom(x, selection, backNormal))
            .ToList();

        return CreateTriangleFromRevitData(leftSidePoints.Concat(rightSidePoints).ToList(), TriType.BackwardSlope);
    }

    public void SetSink(IElementSession sink)
    {
        _sink = sink;
    }

    /// <summary>
    /// The horizontal run comes from the height left to the upper bound, and the result is placed
    /// exactly at that bound. Here the shift is along the given horizontal direction.
    /// </summary>
    private EnvPoint Transfrom(EnvPoint pointWidthOffset, SurfaceSelection selection, EnvPoint dir)
    {
        // Example: an upper bound of 10 and a point at Z 4 give a rise of 6. ComputeSlope(6) is
        // the run along dir, and the result takes Z 10.
        var offset = selection.GetUpperBound() - pointWidthOffset.Z;
        var horOffset = selection.GetSettings().ComputeSlope(offset);
        var pointOnSurface = pointWidthOffset + dir * horOffset;
        return new GeometryHelpers().EnvPointWithElevation(pointOnSurface, selection.GetUpperBound());
    }

    private IList<ITriangle> CreateTriangleFromRevitData(IList<EnvPoint> points, TriType triType)
    {
        // The first two points form one edge and the last two form the other, so the quad splits
        // along the 1–2 diagonal. For example, [A, B, A', B'] gives ABA' and BA'B'. Collinear
        // triangles are dropped, so zero to two triangles come back.
        var create = new List<ITriangle>
        {
            new SurfaceTriangle(new List<EnvPoint> {points[0], points[1], points[2]}),
            new SurfaceTriangle(new List<EnvPoint> {points[1], points[2], points[3]})
        }.Where(x => !x.IsCollinear()).ToList();
        create.ForEach(x => x.Type = triType);
        return create;
    }
}
