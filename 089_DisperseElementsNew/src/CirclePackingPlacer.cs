/*
 * Packs circles into a 2D polygon, possibly with holes, and returns their centres. PackCircles
 * puts the first circle at the outer loop's area centroid from GetCentroid, then grows outward
 * from there. A queue holds indexes of placed circles still worth trying. For the circle at its
 * head, PickCircle draws a radius by weight and GetPointsOnCircle lays candidate centres on a ring
 * at touching distance. Fits accepts the first centre that clears every placed circle and every
 * polygon edge, and the shared Random makes each run differ.
 */
using System;
using System.Collections.Generic;
using DisperseElementsNew.Common.Geometry.PointsPlacement.CirclePacking;
using g3;
using System.Linq;

internal sealed partial class CirclePackingPlacer
{
    /// <summary>
    /// Shared by every PickCircle call over the placer's lifetime.
    /// </summary>
    private readonly Random random;

    private BoundingBoxElement boundingBox;

    public CirclePackingPlacer()
    {
        random = new Random();
        // Starts with the empty box; the setter is private, so the box changes only from inside
        // this class.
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

    private (Vector2d, double) GetCircleFromDiameter(Vector2d first, Vector2d second)
    {
        // The centre is the midpoint and the radius half the distance: (0,0) and (4,0) give centre
        // (2,0) and radius 2.
        Vector2d center = (first + second) * 0.5; double radius = first.Distance(second) * 0.5; (Vector2d, double) circle = (center, radius);
        return circle;
    }

    private List<Vector2d> GetPointsOnCircle(Vector2d center, double radius, int count)
    {
        List<Vector2d> points = new List<Vector2d>();
        for (int index = 0; index < count; index++)
        {
            // Splits the full turn into count equal steps, starting at angle 0 on the +x side and
            // going counterclockwise; count 4 gives 0, 90, 180 and 270 degrees, and count 0
            // returns an empty list.
            double angle = 6.283185307179586 * index / count;
            double pointX = center.x + radius * Math.Cos(angle);
            double pointY = center.y + radius * Math.Sin(angle);
            points.Add(new Vector2d(pointX, pointY));
        }
        return points;
    }

    /// <summary>
    /// Gives the area centroid of the outer loop only, from the shoelace sums; holes do not move
    /// it, so for a holed polygon the point can fall inside a hole.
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
            // The modulo wraps the last vertex back to the first, closing the loop.
            Vector2d next = outer[(index + 1) % vertexCount];
            double cross = current.x * next.y - next.x * current.y;
            signedArea += cross;
            sumX += (current.x + next.x) * cross;
            sumY += (current.y + next.y) * cross;
        }
        Vector2d centroid;
        // A near-zero area, as for a collinear or degenerate loop, would make the division below
        // blow up, so the centre of the bounding box is used instead.
        if (Math.Abs(signedArea) < 1E-16)
        {
            AxisAlignedBox2d bounds = outer.GetBounds();
            double centerX = 0.5 * (bounds.Min.x + bounds.Max.x);
            double centerY = 0.5 * (bounds.Min.y + bounds.Max.y);
            centroid = new Vector2d(centerX, centerY);
        }
        else
        {
            // The cross sum is twice the signed area, so 6A is three times it, and the sign
            // cancels for either winding. Unit square (0,0),(1,0),(1,1),(0,1): signedArea 2, sumX
            // 3 and sumY 3, divisor 6, centroid (0.5, 0.5).
            double divisor = signedArea * 3d;
            centroid = new Vector2d(sumX / divisor, sumY / divisor);
        }
        return centroid;
    }

    /// <summary>
    /// Packs circles of the given radii into the polygon: the first at its centroid, each next one
    /// touching a placed circle (tried at evenly spaced points around it), overlapping no other and
    /// lying wholly inside the polygon (out of its holes). The radius of each new circle is drawn by the
    /// circles' weights. Stops at maxCount circles, or when no placed circle has room beside it. The
    /// centres come back at z = 0.
    /// </summary>
    public List<Vector3d> PackCircles(GeneralPolygon2d polygon, List<PackingCircle> circles, double maxRadius, int maxCount)
    {
        // Each circle is kept as a centre and radius tuple, and the queue below holds indexes into
        // this list.
        var placed = new List<(Vector2d center, double radius)>();
        // Circles with zero or negative radius or weight are dropped; with none left, or with a
        // null polygon, the result is empty.
        var candidates = circles.Where(c => c.radius > 0 && c.weight > 0).ToList();
        if (polygon == null || !candidates.Any())
            return new List<Vector3d>();
        Vector2d start = GetCentroid(polygon);
        PackingCircle first = PickCircle(candidates);
        // If the first circle does not fit at the centroid, nothing is placed, the queue starts
        // empty and the result is empty.
        if (Fits(polygon, placed, start, first.radius))
            placed.Add((start, first.radius));
        // The queue holds index 0 when the first circle was placed and nothing otherwise.
        var front = new Queue<int>(Enumerable.Range(0, placed.Count));
        while (front.Count > 0 && placed.Count < maxCount)
        {
            // The head stays in the queue while circles keep being added beside it, so one circle
            // is filled around before the next is tried.
            var (center, radius) = placed[front.Peek()];
            PackingCircle next = PickCircle(candidates);
            double distance = radius + next.radius;
            // Uses enough ring points that neighbours lie about one new diameter apart along the
            // ring (2π·distance/count ≈ 2·next.radius), with at least 6. Placed radius 1 and new
            // radius 1: distance 2, π·2/1 ≈ 6.28, so 7 points.
            int count = Math.Max(6, (int)Math.Ceiling(Math.PI * distance / next.radius));
            bool added = false;
            // The first fitting point wins, and the new circle joins the back of the queue.
            foreach (Vector2d point in GetPointsOnCircle(center, distance, count))
            {
                if (!Fits(polygon, placed, point, next.radius))
                    continue;
                placed.Add((point, next.radius));
                front.Enqueue(placed.Count - 1);
                added = true;
                break;
            }
            // A head that has no room for the radius just drawn leaves the queue for good, even if
            // another radius could have fitted.
            if (!added)
                front.Dequeue();
        }
        return placed.Select(c => new Vector3d(c.center.x, c.center.y, 0)).ToList();
    }

    /// <summary>
    /// Roulette draw: a value in [0, total weight) is reduced by each weight in list order until it
    /// reaches zero or below. Weights 1 and 3 with draw 2.5 give 1.5, then -1.5, so the second
    /// circle is picked. Last covers rounding that leaves the value just above zero.
    /// </summary>
    private PackingCircle PickCircle(List<PackingCircle> circles)
    {
        double draw = random.NextDouble() * circles.Sum(c => c.weight);
        return circles.FirstOrDefault(c => (draw -= c.weight) <= 0) ?? circles.Last();
    }

    /// <summary>
    /// Runs three tests, cheapest first. The centre must lie inside the polygon and must not
    /// overlap a placed circle. It must also be at least radius away from every edge of the outer
    /// loop and of each hole, so the whole circle stays in the polygon's area.
    /// </summary>
    private static bool Fits(GeneralPolygon2d polygon, List<(Vector2d center, double radius)> placed, Vector2d point, double radius)
    {
        if (!polygon.Contains(point))
            return false;
        // The 1e-9 slack lets circles at exactly touching distance pass despite rounding in the
        // ring coordinates.
        if (placed.Any(c => c.center.Distance(point) < c.radius + radius - 1e-9))
            return false;
        return new[] { polygon.Outer }.Concat(polygon.Holes).All(loop => Enumerable.Range(0, loop.VertexCount)
            .All(i => DistanceToSegment(point, loop[i], loop[(i + 1) % loop.VertexCount]) >= radius));
    }

    /// <summary>
    /// Measures the distance from p to the closest point of segment ab, clamping the projection of
    /// p onto the line to the ends. For p (1,1), a (0,0), b (2,0): t 0.5, foot (1,0), distance 1. A
    /// zero-length segment measures to a.
    /// </summary>
    private static double DistanceToSegment(Vector2d p, Vector2d a, Vector2d b)
    {
        Vector2d ab = b - a;
        double t = ab.Dot(ab) > 0 ? Math.Max(0, Math.Min(1, (p - a).Dot(ab) / ab.Dot(ab))) : 0;
        return p.Distance(a + ab * t);
    }

    /// <summary>
    /// The weight sets how often PickCircle draws this radius, relative to the other circles'
    /// weights.
    /// </summary>
    internal sealed class PackingCircle
    {
        public double radius;

        public double weight;

        public double offset;

        public PackingCircle(double radius, double weight)
        {
            this.radius = radius;
            this.weight = weight;
        }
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
            // The total area is the sum of πr² over the given circles, and the selector delegate
            // is made once and cached in a static field. The passed list replaces the initial
            // empty one by reference.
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

            internal double aat(PackingCircle circle) => Math.PI * circle.radius * circle.radius;
        }
    }
}
