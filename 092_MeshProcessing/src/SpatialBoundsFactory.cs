using CGALDotNetGeometry.Numerics;
using CGALDotNetGeometry.Shapes;

/// <summary>
/// The boxes that shapes are indexed by in an R-tree, padded by area.
/// </summary>
internal interface SpatialBoundsFactory
{
    RTree.Rectangle GetBoundingBox(Point2d point, double area);

    RTree.Rectangle GetBoundingBox(Segment2d segment, double area);

    RTree.Rectangle GetBoundingBox(Triangle3d triangle, double area);

    RTree.Rectangle GetBoundingBox(Segment3d segment, double area);
}
