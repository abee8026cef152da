/*
 * Thins a point list so that no two kept points lie closer than a given distance, then answers
 * nearest-point queries against the kept set. FindPointsWithin rebuilds the R-tree and stores the
 * Z flag that Distance and GetBoundingRect later read. It must therefore run before
 * FindNearestPoint or the rectangle query. ClearIndex empties the tree.
 */
using System.Collections.Generic;
using System.Linq;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class PointProximityIndex : ISpatialPointQuery
{
    RTree.RTree<EnvPoint> _tree;
    /// <summary>
    /// When true, Z is ignored: rectangles span a fixed 0 to 1 in Z, and distances use the points
    /// as returned by EnvPointWithElevation at elevation 0.
    /// </summary>
    bool _wherePointIncludeZ;

    public List<EnvPoint> FindPointsWithin(IList<EnvPoint> inputPoints, double dist, bool wherePointIncludeZ) {
        _wherePointIncludeZ = wherePointIncludeZ;

        var results = new List<EnvPoint>();

        _tree = new RTree.RTree<EnvPoint>();
        for (int i = 0; i < inputPoints.Count; i++) {
            var ptTest = inputPoints[i];
            // Stored rectangles reach 2*dist around each kept point. Example with dist 1: A(0,0,0)
            // is kept; B(0.5,0,0) finds A's rectangle, lies 0.5 away and is dropped; C(3,0,0) is 3
            // from A and is kept.
            var currentRect = GetBoundingRect(ptTest, 2 * dist);

            if (_tree.Intersects(currentRect).Any(x => IsWithin(x, ptTest, wherePointIncludeZ, dist)) == false) {
                _tree.Add(currentRect, ptTest);
                results.Add(ptTest);
            }
        }

        return results;
    }

    bool IsWithin(EnvPoint pt, EnvPoint pt2, bool wherePointIncludeZ, double dist) {
        if (wherePointIncludeZ == false)
            return pt.DistanceTo(pt2) < dist;
        return new GeometryHelpers().EnvPointWithElevation(pt, 0).DistanceTo(
            new GeometryHelpers().EnvPointWithElevation(pt2, 0)) < dist;
    }

    public EnvPoint FindNearestPoint(EnvPoint pt, double dist) {
        // Returns null when no kept point is closer than dist; ties go to the first point in query
        // order.
        var ptsToConsider = _tree.Intersects(GetBoundingRect(pt, dist)).Where(x => Distance(x, pt) < dist).ToList();

        if (ptsToConsider.Any() == false)
            return null;

        return ptsToConsider.OrderBy(x => Distance(x, pt)).First();
    }

    public void ClearIndex() {
        _tree = new RTree.RTree<EnvPoint>();
    }

    public IList<EnvPoint> FindPointsWithin(RTree.Rectangle rectangle) {
        return _tree.Intersects(rectangle);
    }

    double Distance(EnvPoint pt, EnvPoint pt2) {
        if (!_wherePointIncludeZ)
            return pt.DistanceTo(pt2);
        return new GeometryHelpers().EnvPointWithElevation(pt, 0).DistanceTo(
            new GeometryHelpers().EnvPointWithElevation(pt2, 0));
    }

    RTree.Rectangle GetBoundingRect(EnvPoint pt, double dist) {
        return new RTree.Rectangle((float)(pt.X - dist), (float)(pt.Y - dist),
            (float)(pt.X + dist), (float)(pt.Y + dist),
            _wherePointIncludeZ ? 0 : (float)(pt.Z - dist),
            _wherePointIncludeZ ? 1 : (float)(pt.Z + dist));
    }
}
