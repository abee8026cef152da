using System;
using System.Collections.Generic;
using DisperseElementsNew.Common.Geometry.PointsPlacement.CirclePacking;
using g3;
using System.Linq;

internal sealed partial class CirclePackingPlacer
{
    private readonly Random random;

    private BoundingBoxElement boundingBox;

    public CirclePackingPlacer()
    {
        random = new Random();
        SetBoundingBox(BoundingBoxElement.Empty);
    }

    public BoundingBoxElement GetBoundingBox()
    {
        return boundingBox;
    }

    private void SetBoundingBox(BoundingBoxElement value)
    {
        boundingBox = value;
    }

    /// <summary>
    /// Circle whose diameter is the segment between the two points. Example: (0,0) and (4,0) give
    /// centre (2,0) and radius 2.
    /// </summary>
    private (Vector2d, double) GetCircleFromDiameter(Vector2d first, Vector2d second)
    {
        Vector2d center = (first + second) * 0.5; double radius = first.Distance(second) * 0.5; (Vector2d, double) circle = (center, radius);
        return circle;
    }

    /// <summary>
    /// Returns count points evenly spaced on the circle, starting at angle 0. A count of 0 gives an
    /// empty list. Example: count 4 gives the points at 0°, 90°, 180° and 270°.
    /// </summary>
    private List<Vector2d> GetPointsOnCircle(Vector2d center, double radius, int count)
    {
        List<Vector2d> points = new List<Vector2d>();
        for (int index = 0; index < count; index++)
        {
            double angle = 6.283185307179586 * index / count;
            double pointX = center.x + radius * Math.Cos(angle);
            double pointY = center.y + radius * Math.Sin(angle);
            points.Add(new Vector2d(pointX, pointY));
        }
        return points;
    }

    /// <summary>
    /// Area centroid of the outer loop by the shoelace formula. Holes are ignored. Example: the
    /// square (0,0),(2,0),(2,2),(0,2) has a cross sum of 8 and a centroid of (1,1).
    /// </summary>
    private Vector2d GetCentroid(GeneralPolygon2d polygon)
    {
        Polygon2d outer = polygon.Outer;
        double signedArea = 0d;
        double sumX = 0d, sumY = 0d;
        int vertexCount = outer.VertexCount;
        for (int index = 0; index < vertexCount; index++)
        {
            Vector2d current = outer[index];
            // The modulo wraps the last vertex back to the first to close the loop.
            Vector2d next = outer[(index + 1) % vertexCount];
            double cross = current.x * next.y - next.x * current.y;
            signedArea += cross;
            sumX += (current.x + next.x) * cross;
            sumY += (current.y + next.y) * cross;
        }
        Vector2d centroid;
        // For a degenerate or zero-area loop, such as collinear points, the bounding box centre is
        // used to avoid dividing by zero.
        if (Math.Abs(signedArea) < 1E-16)
        {
            AxisAlignedBox2d bounds = outer.GetBounds();
            double centerX = 0.5 * (bounds.Min.x + bounds.Max.x);
            double centerY = 0.5 * (bounds.Min.y + bounds.Max.y);
            centroid = new Vector2d(centerX, centerY);
        }
        else
        {
            // The cross sum is twice the signed area, so 6A becomes 3 times the sum. A clockwise
            // loop gives the same centroid because the signs cancel.
            double divisor = signedArea * 3d;
            centroid = new Vector2d(sumX / divisor, sumY / divisor);
        }
        return centroid;
    }

    internal sealed class PackingCircle
    {
        public double radius;

        public double weight;

        public double offset;
    }

    [Serializable]
    private sealed class PredicateCache2
    {
        public static Func<PackingCircle, bool> firstPredicate;

        public static Func<PackingCircle, bool> secondPredicate;

        public static readonly PredicateCache2 instance;

        static PredicateCache2()
        {
            instance = new PredicateCache2();
        }
    }

    private static class SelectorHolder
    {
        [Serializable]
        internal sealed class RingSelectors
        {
            public static Func<RingNode<Circle>, double> ringRadiusSelector;

            public static Func<RingNode<Circle>, double> ringWeightSelector;

            public static Func<(RingNode<Circle>, (double, double)), double> ringPairSelector;

            public static readonly RingSelectors instance;

            static RingSelectors()
            {
                instance = new RingSelectors();
            }
        }

        internal sealed class RingState
        {
            public RingNode<Circle> ringNode;

            public CircularLinkedList<Circle> circularList;

            public double accumulatedValue;
        }
    }

    private sealed partial class AreaAccumulator
    {
        private readonly List<PackingCircle> circles = new List<PackingCircle>();

        private readonly double totalArea = 0d;

        public AreaAccumulator(List<PackingCircle> packingCircles)
        {
            // Caches the total of the per-circle values over the given list when it is built.
            // Later changes to the list do not update it.
            circles = packingCircles; totalArea = packingCircles.Sum(AreaSelector.areaSelector ?? (AreaSelector.areaSelector = new Func<PackingCircle, double>(AreaSelector.instance.aat)));
        }

        [Serializable]
        internal sealed partial class AreaSelector
        {
            public static Func<PackingCircle, double> areaSelector;

            public static readonly AreaSelector instance;

            static AreaSelector()
            {
                instance = new AreaSelector();
            }
        }
    }
}
