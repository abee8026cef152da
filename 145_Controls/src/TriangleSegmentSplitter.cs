/*
 * Turns a triangle and a set of sample points into edge records. For every point and each of the
 * three triangle edges, it stores the point's closest point, the edge, and a vertical face built
 * from the lowest z of the triangle along that edge.
 */
using System.Collections.Generic;
using System.Linq;
using CGALDotNetGeometry.Shapes;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class TriangleSegmentSplitter
{
    private readonly IList<SegmentFace> _polygon;
    public TriangleSegmentSplitter(Triangle3d triangle, IList<PointSample> points)
    {
        // Starts as an empty list so that a flat triangle leaves the splitter with no records
        // rather than null.
        _polygon = new List<SegmentFace>();

        Segment3d[] segments = new[]
        {
            new Segment3d(triangle.A, triangle.B),
            new Segment3d(triangle.A, triangle.C), 
            new Segment3d(triangle.B, triangle.C)
        };

        double[] points3DOrderZ = new[] { triangle.A.z, triangle.B.z, triangle.C.z };
        double minZ = points3DOrderZ.Min();
        double maxZ = points3DOrderZ.Max();

        // When all three z values are equal, for example 1, 1 and 1, max equals min and the list
        // stays empty.
        if (maxZ <= minZ)
            return;

        // Produces points times three records; for example, 4 points give 12, grouped point by
        // point.
        _polygon = points
            .SelectMany(point => segments.Select(segment => new SegmentFace
            {
                ClosestPoint = point.ClosestPoint,
                Face = this.CreateVerticalFace(minZ, segment.A, segment.B),
                Segment = segment
            }))
            .ToList();
    }
}
