/*
 * Models one surface triangle by its three corner points and derives its geometry lazily: edge
 * lines, a local frame anchored at the first corner, edges and X/Y bounds in that frame, Heron
 * area, a coarse X-based hash and the centroid. Initialize sets up the helpers, bounds, hash and
 * area that later calls rely on, but only when the corners are three points distinct within
 * GlobalTolerance.MinLineLength and a frame can be built. Line intersection maps both segment ends
 * into the frame through Transform, rejects segments that miss the triangle's X range or do not
 * cross plane height zero, interpolates the crossing and maps it back through TransformInversed.
 * Several cached values rebuild on their next read once a setter or Dispose clears them, so
 * IsValid, which checks the disposed flag first, separates a usable triangle from a released one.
 */
#nullable enable
using Autodesk.Revit.DB;
using RTree;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Services.Common;
using ResultingSurfaceIoC.Utils;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using Rectangle = RTree.Rectangle;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed partial class SurfaceTriangle : ITriangle
{
    private object syncLock = new object();

    private IList<uint> alreadyIntersected = null!;
    private List<IRevitLine> intersectionLines = null!;
    private ElementId capHostId = ElementId.InvalidElementId;
    private uint masterTriangleId;
    private int hash;
    private ElementId hostElementId = null!;
    private uint triangleId;
    /// <summary>
    /// Set only by Dispose; from then on IsValid reports false, even though lazily built members
    /// can still be rebuilt.
    /// </summary>
    private bool isDisposed;
    private TriType triType;
    private IList<IRevitLine> borders = null!;
    private IList<IRevitLine> planeBorders = null!;
    /// <summary>
    /// Bounds of the corners after Transform, filled by UpdateBounds; they stay at zero when
    /// Initialize returns early.
    /// </summary>
    private double minX;
    private double maxX;
    private double minY;
    private double maxY;
    private List<EnvPoint> points = null!;
    private RTree<ITriangle>? triangleIndex;
    /// <summary>
    /// Distance tolerance used by the intersection methods for the X range test and for the test
    /// that the segment spans plane height zero.
    /// </summary>
    private double baseTolerance = 0.00001d;
    private bool flagged;
    private double area;
    private EnvPoint? center;
    private Rectangle? rectangle;
    private EnvTransform? transform;
    private EnvTransform? transformInversed;
    private IList<EnvPoint>? triangulationPoints;
    private Dictionary<IRevitLine, HashSet<SurfaceTriangle2>>? lineToTriangles;
    private RTree<SurfaceTriangle2>? triangleIndex2;
    private IList<IRevitLine>? borderLines;
    private ISpatialIndexBuilder? boundsCalculator;
    private IList<IRevitLine>? finIntersectionLines;
    private double currentRadius;
    private IClauseMatcher? planeSolver;
    private bool doPreliminaryTriangulation;
    private double preliminaryStep = 1d;
    private Document? document;
    private Circumcircle? circumCircle;
    private TriangulationMode triangulationMode;
    private LineSplitter? lineIntersector;
    private SequenceCounter? borderChecker;
    private PointProximityIndex? pointMerger;
    private bool isBuilt;
    private List<EnvPoint>? corners;
    private List<SurfaceTriangle2>? removedSegments;
    private bool doLogging;
    private ExcavationType excavationType = ExcavationType.Undefined;

    /// <summary>
    /// Copies the points and delegates with id 0, so triangles made by Clone and CreateTransformed
    /// start with Id 0.
    /// </summary>
    public SurfaceTriangle(IList<EnvPoint> x) : this(x.ToList(), 0)
    {
    }

    /// <summary>
    /// The id is set before Initialize, and Initialize gets its own copy of the list, so later
    /// changes to the caller's list do not reach Points.
    /// </summary>
    public SurfaceTriangle(List<EnvPoint> x, uint y)
    {
        SetId(y);
        Initialize(x.ToList());
    }

    public ElementId CapHostId
    {
        get => capHostId;
        set => capHostId = value;
    }

    public ITriangle Clone()
    {
        // Only the points and the four properties set here carry over; MasterTriangleId,
        // IntersectionLines and the flag start fresh on the copy.
        return new SurfaceTriangle(Points)
        {
            Type = Type,
            ExcavationType = ExcavationType,
            HostElementId = HostElementId,
            CapHostId = CapHostId
        };
    }

    public uint MasterTriangleId
    {
        get => masterTriangleId;
        set => masterTriangleId = value;
    }

    public List<IRevitLine> IntersectionLines
    {
        // Created on first read, so this getter never returns null, even after Dispose has cleared
        // it.
        get => intersectionLines ?? (intersectionLines = new List<IRevitLine>());
        set => intersectionLines = value;
    }

    public int Hash => hash;

    private void SetHash(int x)
    {
        hash = x;
    }

    public ElementId HostElementId
    {
        get => hostElementId;
        set => hostElementId = value;
    }

    /// <inheritdoc />
    public uint Id => triangleId;

    public void SetId(uint x)
    {
        triangleId = x;
    }

    public TriType Type
    {
        get => triType;
        set => triType = value;
    }

    /// <summary>
    /// Built on first read; when the corners are not three distinct points an empty list is cached,
    /// and IsValid treats that as invalid.
    /// </summary>
    public IList<IRevitLine> Borders => borders ?? (borders = BuildBorders(Points));

    private void SetBorders(IList<IRevitLine> x)
    {
        borders = x;
    }

    public IList<IRevitLine> PlaneBorders 
    { 
        // The empty list used when no frame exists is cached too, so a frame obtained later does
        // not refill it until SetPlaneBorders clears it.
        get =>  planeBorders ?? (planeBorders = Transform == null ? new List<IRevitLine>() : BuildPlaneBorders()); 
    }

    public void SetPlaneBorders (IList<IRevitLine> x)
    {
        planeBorders = x;
    }

    private IList<IRevitLine> BuildPlaneBorders()
    {
        // Maps the corners through Transform, the inverse of the frame that BuildTransform anchors
        // at corner 0; edges then join corner i to corner (i + 1) mod 3.
        var planePoints = Points.Select(Transform.OfPoint).ToList();

        return planePoints.Select((t, i) => new EnvLine(t, planePoints[(i + 1) % 3])).Cast<IRevitLine>().ToList();
    }

    public bool IsFlagged()
    {
        return flagged;
    }

    public void SetFlagged(bool x)
    {
        flagged = x;
    }

    public double Area => area;

    /// <summary>
    /// Only Initialize sets Area, so a triangle that Initialize rejected keeps area 0 and counts as
    /// collinear here.
    /// </summary>
    public bool IsCollinear() => Area < 1e-9;

    private void SetArea(double x)
    {
        area = x;
    }

    public IList<IRevitLine>? FinItersectionLines => finIntersectionLines;

    public double GetFinDelaunayTolerance()
    {
        return currentRadius;
    }

    public double GetBaseDelaunayTolerance()
    {
        return baseTolerance;
    }
    /// <inheritdoc />
    public void Dispose()
    {
        // Clearing does not stop later use: Borders, PlaneBorders, Transform, TransformInversed,
        // Rectangle and IntersectionLines rebuild on their next read, which is why IsValid checks
        // isDisposed first.
        SetBorders(null!);
        SetTransformInversed(null);
        SetTransform(null);
        SetRectangle(null);
        SetPlaneBorders(null!);
        IntersectionLines = null!;
        triangleIndex = null;
        triangulationPoints = null;
        lineToTriangles = null;
        triangleIndex2 = null;
        borderLines = null;
        isDisposed = true;
        planeSolver = null;
        circumCircle = null;
    }

    public List<EnvPoint> Points => points;

    public void Initialize(List<EnvPoint> x)
    {
        hostElementId = ElementId.InvalidElementId;
            
        // Points and boundsCalculator are set before the checks below, so a rejected triangle
        // still keeps its corners and can still compute Rectangle.
        points = x;
        boundsCalculator = new SpatialIndexBuilder();

        // Each early return leaves pointMerger, lineIntersector, planeSolver, the bounds, hash and
        // area at their defaults.
        if (x.Count != 3)
        {
            return;
        }

        // Corners closer than GlobalTolerance.MinLineLength count as one, so a triangle with a
        // near-zero edge stops here.
        if (x.Distinct(new PointComparer(GlobalTolerance.MinLineLength)).ToList().Count != 3)
        {
            return;
        }

        // Reading TransformInversed builds and caches the frame; it is null for collinear corners
        // or when construction throws, and then the triangle stays uninitialized.
        if (TransformInversed == null)
        {
            return;
        }

        pointMerger = new PointProximityIndex();
        lineIntersector = new LineSplitter3(boundsCalculator, pointMerger);

        // Bounds come from PlaneBorders, which needs the frame checked just above.
        UpdateBounds();

        IntersectionLines = new List<IRevitLine>();
        triangleIndex = BuildTriangleTree2();
        SetHash(SumPointValues());
        SetArea(ComputeHeronArea());
        planeSolver = new TriangleValidator(boundsCalculator);
    }

    private double ComputeHeronArea()
    {

        // Heron's formula from the three side lengths: sides 3, 4 and 5 give p = 6 and sqrt(6 * 3
        // * 2 * 1) = 6.
        var a = Points[0].DistanceTo(Points[1]);
        var b = Points[1].DistanceTo(Points[2]);
        var c = Points[2].DistanceTo(Points[0]);
        var p = (a + b + c) / 2;
        var area = Math.Sqrt(p * (p - a) * (p - b) * (p - c));

        return area;
    }

    private double ComputeTriangleArea(IList<EnvPoint> x)
    {
        // Returns 0 for any list that does not hold exactly three points.
        if (x.Count != 3)
        {
            return 0;
        }

        var a = x[0].DistanceTo(x[1]);
        var b = x[1].DistanceTo(x[2]);
        var c = x[2].DistanceTo(x[0]);
        var p = (a + b + c) / 2;
        var area = Math.Sqrt(p * (p - a) * (p - b) * (p - c));

        return area;
    }

    private void UpdateBounds()
    {
        minX = double.MaxValue;
        maxX = double.MinValue;
        minY = double.MaxValue;
        maxY = double.MinValue;

        // The start of each plane edge is one corner, so this loop visits each corner once.
        foreach (var minCoordinatePoint in PlaneBorders.Select(t => t.GetEndPoint(0)))
        {
            if (minCoordinatePoint.X < minX)
            {
                minX = minCoordinatePoint.X;
            }

            if (minCoordinatePoint.X > maxX)
            {
                maxX = minCoordinatePoint.X;
            }

            if (minCoordinatePoint.Y < minY)
            {
                minY = minCoordinatePoint.Y;
            }

            if (minCoordinatePoint.Y > maxY)
            {
                maxY = minCoordinatePoint.Y;
            }
        }


    }

    /// <summary>
    /// Truncates the scaled X sum toward zero: X values 1.5, 2.25 and 4 give 1500 + 2250 + 4000 =
    /// 7750. Only X takes part and corner order does not matter, which lets Equal use it as a first
    /// filter.
    /// </summary>
    private int SumPointValues() => (int)Points.Sum(p => p.X * 1000);

    /// <summary>
    /// Mean of the corners, cached until SetCenter: (0,0,0), (3,0,0) and (0,3,0) give (1,1,0).
    /// </summary>
    public EnvPoint? Center => center ?? (center = Points.Aggregate((p, n) => p + n) / 3);

    public void SetCenter(EnvPoint? x)
    {
        center = x;
    }

    private List<IRevitLine> BuildBorders(List<EnvPoint> pts)
    {
        if (pts.Distinct(new PointComparer(GlobalTolerance.MinLineLength)).Count() != 3)
        {
            return new List<IRevitLine>();
        }

        // Edges run from corner 0 to 1, from 1 to 2 and from 2 back to 0.
        return pts.Select((t, i) => new EnvLine(t, pts[(i + 1) % 3])).Cast<IRevitLine>().ToList();
    }

    /// <summary>
    /// Computed from the corners on first read and cached until SetRectangle replaces it.
    /// </summary>
    public Rectangle Rectangle => rectangle ?? (rectangle = boundsCalculator.ComputeBounds((IList<EnvPoint>)Points, 0.001, false));

    public void SetRectangle(Rectangle? x)
    {
        rectangle = x;
    }

    /// <summary>
    /// Stays null, and is retried on each read, for as long as TransformInversed is null.
    /// </summary>
    public EnvTransform Transform => transform ??= TransformInversed?.Inverse;

    public void SetTransform(EnvTransform? x)
    {
        transform = x;
    }

    /// <summary>
    /// BuildTransform returning null is not cached, so a degenerate triangle rebuilds the frame on
    /// every read.
    /// </summary>
    public EnvTransform TransformInversed => transformInversed ?? (transformInversed = BuildTransform());

    public void SetTransformInversed(EnvTransform? x)
    {
        transformInversed = x;
    }

    public IList<EnvPoint>? GetTriangulationPoints()
    {
        return triangulationPoints;
    }

    public IList<EnvPoint> IntersectWithBorders(IRevitLine x)
    {
        // Crossing points of x with each edge, skipping edges that give no point.
        var borderPoints = Borders.Select(t => t.Intersect(x)).Where(t => t != null).ToList();
        // Indices 0 and 1 select both ends of x; only ends inside the triangle or on its border
        // are kept, and the edge crossings follow them.
        var allPoints = Enumerable.Range(0, 2).Select(x.GetEndPoint)
            .Where(IsPointInsideTriangleOrOnBorder)
            .ToList()
            .Concat(borderPoints)
            .ToList();

        // The combined list goes to pointMerger with the MinLineLength tolerance, and its result
        // is returned.
        return pointMerger.FindPointsWithin(allPoints, GlobalTolerance.MinLineLength, false);
    }

    public ITriangle? CreateTransformed(EnvTransform x)
    {
        // Builds a fresh triangle from the mapped corners; unlike Clone, it copies no type or host
        // data.
        return new SurfaceTriangle(Points.Select(x.OfPoint).ToList());
    }

    private EnvTransform? BuildTransform()
    {
        if (Points == null)
        {
            return null;
        }

        if (Points.Count != 3)
        {
            return null;
        }

        try
        {
            EnvTransform result = EnvTransform.Identity;
            // Origin is corner 0, X points toward corner 1, and Z is the normal from X crossed
            // with the direction to corner 2; Y = Z × X completes the frame at right angles to
            // both.
            result.Origin = Points[0];
            result.BasisX = (Points[1] - Points[0]).Normalize();
            var dirY = (Points[2] - Points[0]).Normalize();
            result.BasisZ = result.BasisX.CrossProduct(dirY).Normalize();

            // Collinear corners give a zero normal, so no frame exists.
            if (result.BasisZ.IsZeroLength())
            {
                return null;
            }
            result.BasisY = result.BasisZ.CrossProduct(result.BasisX).Normalize();

            // A normal whose global Z component is below -1e-10 is flipped, so every returned
            // frame's normal points up or lies horizontal.
            return EnvPoint.BasisZ.DotProduct(result.BasisZ) > -1e-10 ? result : FlipTransform(result);
        }
        catch
        {
            // Any exception during construction counts as having no frame.
            return null;
        }
    }

    private EnvTransform? FlipTransform(EnvTransform tr)
    {
        var result = EnvTransform.Identity;
        result.Origin = tr.Origin;
        // Swapping X and Y while negating Z keeps the frame right-handed: X (1,0,0), Y (0,-1,0), Z
        // (0,0,-1) becomes X (0,-1,0), Y (1,0,0), Z (0,0,1), and (0,-1,0) × (1,0,0) = (0,0,1).
        result.BasisX = tr.BasisY;
        result.BasisY = tr.BasisX;
        result.BasisZ = tr.BasisZ.Negate();
        return result;
    }

    public bool Equal(ITriangle x, double eps)
    {
        // Comparing hashes is a cheap rejection that runs before any distance is computed.
        if (x.Hash != Hash)
        {
            return false;
        }

        if (Center.DistanceTo(x.Center) > eps)
        {
            return false;
        }

        // Each corner of x must match a different corner here within eps; a matched corner is
        // removed, so two equal corners of x cannot both match one corner.
        var testPts = Points.ToList();
        foreach (var point in x.Points)
        {
            var foundPoint = testPts.FirstOrDefault(t => t.DistanceTo(point) < eps);
            if (foundPoint == null)
            {
                return false;
            }

            testPts.Remove(foundPoint);
        }

        return true;
    }

    public bool IsValid()
    {
        // Borders is non-empty only for three distinct corners, and Transform is non-null only
        // when a frame could be built.
        return !isDisposed && Transform != null && Points?.Count== 3 && Borders?.Any() == true && Rectangle != null;
    }

    public EnvPoint? Intersect(IRevitLine x)
    {
        if (x == null) 
            return null;
        if (Transform == null)
            return null;

        // A crossing with the plane counts only if IsInsidePlane also accepts it.
        var result = IntersectLineWithOwnPlane(x);
        if (result == null)
        {
            return null;
        }

        if (!IsInsidePlane(result))
        {
            return null;
        }

        return result;
    }

    /// <summary>
    /// Возвращает точку пересечения линии и плоскости треугольника или в треугольнике, если линия ему соосна, или null если линия и треугольник не пересекаются в трехмерном пространстве.
    /// </summary>
    /// <param name="x">Линия для пересечения.</param>
    public EnvPoint? IntersectLineWithOwnPlane(IRevitLine x)
    {
        try
        {

            var ptLineInPlane = new EnvPoint[]
            {
            Transform.OfPoint(x.GetEndPoint(0)),
            Transform.OfPoint(x.GetEndPoint(1))
            };

            // The checks below treat element 0 as the end with the lower plane Z.
            SortByHeight(ptLineInPlane);

            // Only X is tested here: if both ends lie before minX or past maxX in
            // plane coordinates, the line cannot reach the triangle.
            if (ptLineInPlane.All(t_ => t_.X < minX - baseTolerance) ||
                ptLineInPlane.All(t_ => t_.X > maxX + baseTolerance))
            {
                return null;
            }

            // A change in plane height under 0.001 means the segment runs nearly parallel to the
            // plane, including a segment lying in it, and returns null; this also keeps the
            // division for shift away from a near-zero denominator.
            if (Math.Abs(ptLineInPlane[1].Z - ptLineInPlane[0].Z) < 0.001)
            {
                return null;
            }

            // A segment with both ends on one side of the plane (beyond the tolerance) cannot
            // reach it.
            if (ptLineInPlane[0].Z > baseTolerance || ptLineInPlane[1].Z < -baseTolerance)
            {
                return null;
            }

            // This is the fraction along the sorted segment where the plane height reaches zero.
            // For ends at Z = -2 and Z = 3 it is 0.4; values outside 0 to 1 were rejected above.
            var shift = (0.0d - ptLineInPlane[0].Z) / (ptLineInPlane[1].Z - ptLineInPlane[0].Z);
            // Unit direction times full length times shift equals the start plus shift times the
            // segment vector; TransformInversed then maps the point back out of the frame.
            var result = ptLineInPlane[0] + (ptLineInPlane[1] - ptLineInPlane[0]).Normalize() *
                ptLineInPlane[0].DistanceTo(ptLineInPlane[1]) * shift;
            return TransformInversed.OfPoint(result);
        }
        catch
        {
            // Any failure while mapping or interpolating, such as a missing frame, yields null.
            return null;
        }
    }

    public double GetFlatArea()
    {
        // Corners pass through ModPointByPrecision before Heron's formula, so this result can
        // differ from Area.
        var p = Points.Select(t => t.ModPointByPrecision()).ToList();

        return ComputeTriangleArea(p);
    }


    /// <summary>
    /// Works like IntersectLineWithOwnPlane but takes the frame pair from the caller:
    /// ownTransformInverted maps into plane space and ownTransform maps the result back. The lower
    /// X bound is fixed at zero instead of minX, while the upper bound still uses this triangle's
    /// maxX.
    /// </summary>
    private EnvPoint? IntersectLineInTransform(IRevitLine x, EnvTransform ownTransform, EnvTransform ownTransformInverted)
    {
        var ptLineInPlane = new EnvPoint[]
        {
            ownTransformInverted.OfPoint(x.StartPoint),
            ownTransformInverted.OfPoint(x.EndPoint),
        };

        SortByHeight(ptLineInPlane);

        if (ptLineInPlane.All(t_ => t_.X < 0 - baseTolerance) ||
            ptLineInPlane.All(t_ => t_.X > maxX + baseTolerance))
        {
            return null;
        }

        if (Math.Abs(ptLineInPlane[1].Z - ptLineInPlane[0].Z) < 0.001)
        {
            return null;
        }

        if (ptLineInPlane[0].Z > baseTolerance || ptLineInPlane[1].Z < -baseTolerance)
        {
            return null;
        }

        // Same interpolation as in IntersectLineWithOwnPlane: ends at plane Z = -1 and Z = 3 give
        // shift 0.25.
        var shift = (0.0d - ptLineInPlane[0].Z) / (ptLineInPlane[1].Z - ptLineInPlane[0].Z);
        var result = ptLineInPlane[0] + (ptLineInPlane[1] - ptLineInPlane[0]).Normalize() *
            ptLineInPlane[0].DistanceTo(ptLineInPlane[1]) * shift;
        return ownTransform.OfPoint(result);
    }
}
