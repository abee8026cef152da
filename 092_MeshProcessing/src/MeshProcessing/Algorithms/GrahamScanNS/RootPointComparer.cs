/*
 * Orders points by their angle around a fixed root, as the sort step of the Graham scan needs.
 */
using System.Collections.Generic;
using System.Windows;

namespace MeshProcessing.Algorithms.GrahamScanNS;

public class RootPointComparer : Comparer<Point>
{
    private readonly Point root;

    public RootPointComparer(Point root)
    {
        this.root = root;
    }

    public override int Compare(Point x, Point y)
    {
        if (x == y)
        {
            return 0;
        }

        int orientation = root.Orientation(x, y);
        if (orientation == 0)
        {
            // When a point is collinear with the root, the nearer point sorts first; equal
            // distances return -1.
            return root.DistanceTo(y) >= root.DistanceTo(x) ? -1 : 1;
        }

        // Orientation 2 puts x before y, and orientation 1 puts y first.
        return orientation == 2 ? -1 : 1;
    }
}
