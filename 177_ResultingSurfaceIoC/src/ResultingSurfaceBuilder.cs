/*
 * Projects triangle patches onto a surface held in an R-tree, and filters or retypes triangles by
 * what a vertical segment through them crosses. Each entry point first loads a triangle set into
 * the shared rTree field through BuildTree, which also records minZ and maxZ. Queries then work in
 * two stages: a small box around a point's XY over a Z range picks candidate triangles, and
 * ITriangle.Intersect against a vertical or nearly vertical segment gives exact heights. The patch
 * builders map each distinct patch vertex to a surface height, retry unmapped vertices at small
 * horizontal offsets, and rebuild the patch from the mapped points. Filter, ClassifyTriangles and
 * the Build methods empty the tree in a finally block, so one instance holds one triangle set at a
 * time and its calls share that state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RTree;
using ResultingSurfaceIoC.Entities.NewLoggerNS;
using ResultingSurfaceIoC.Entities.NewLoggerNS.EnvStepNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Services.Common;
using ResultingSurfaceIoC.Utils;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed partial class ResultingSurfaceBuilder : TriangleFilter2, IDisposable
{
    /// <summary>
    /// Splits triangle and point lists into parts that Filter and GetPatterns process in parallel
    /// tasks.
    /// </summary>
    private readonly IPartitioner partitioner;
    /// <summary>
    /// Polled through IsAborted; once IsReleased returns true, filtering and classification stop
    /// and return empty or partial work.
    /// </summary>
    private readonly IReleasable abortChecker;
    private readonly INewLogger m_logger;

    /// <summary>
    /// Spatial index over the last triangle set passed to BuildTree; every query in this class
    /// reads it, and Dispose swaps it for an empty tree.
    /// </summary>
    private RTree<ITriangle> rTree;
    /// <summary>
    /// Z range of the loaded triangles, read from the index bounds; query boxes and segments are
    /// clamped to it. maxZ is held as a float.
    /// </summary>
    private double minZ;
    private float maxZ;
    private Autodesk.Revit.DB.Document document;

    /// <summary>
    /// Excavation types that TopTest, Kutt and GetBorderedHeight treat as surface; triangles of any
    /// other type are skipped by those checks.
    /// </summary>
    private IList<ExcavationType> existingExcavationTypes =
        new List<ExcavationType>
        {
            ExcavationType.Fill,
            ExcavationType.Existing,
            ExcavationType.Resulting,
            ExcavationType.ExistingFill
        };

    /// <summary>
    /// Same as the list above without Resulting. ShouldKeepTriangle sends triangles of these types
    /// to TopTest and all others to Kutt, and GetBorderedHeight accepts them only at the top
    /// height.
    /// </summary>
    private IList<ExcavationType> neededExcavationTypes =
        new List<ExcavationType>
        {
            ExcavationType.Fill,
            ExcavationType.Existing,
            ExcavationType.ExistingFill
        };

    /// <summary>
    /// Types that GetBorderedHeight accepts at any height, not only at the top.
    /// </summary>
    private IList<ExcavationType> neededExcavationTypesForUp =
        new List<ExcavationType>
        {
            ExcavationType.Cut,
            ExcavationType.Resulting,
            ExcavationType.ExistingCut
        };

    /// <summary>
    /// Horizontal probe offsets. The zero vector comes first, so each ring tries the exact point
    /// before any shifted one. The diagonals are not normalised and reach about 1.41 times farther
    /// than the axis directions.
    /// </summary>
    private IList<EnvPoint> checkPointDirections =
        new List<EnvPoint>
        {
            EnvPoint.Zero,
            EnvPoint.BasisX,
            EnvPoint.BasisX.Negate(),
            EnvPoint.BasisY,
            EnvPoint.BasisY.Negate(),
            new EnvPoint(1, 1, 0),
            new EnvPoint(-1, 1, 0),
            new EnvPoint(-1, -1, 0),
            new EnvPoint(1, -1, 0)
        };

    /// <summary>
    /// 1e-5 is the base probe step, the minimum distance a blocking hit must have from the check
    /// point, and the height band within which GetBorderedHeight counts a hit as the top.
    /// </summary>
    private double m_topSoilUpgrading = 0.00001;
    /// <summary>
    /// Vertical margin in TopTest and Kutt, so a hit at the tested triangle's own height, such as a
    /// neighbour sharing the centre's level, does not count.
    /// </summary>
    private double m_verySmallVerticalDistance = 0.00000001;

    public ResultingSurfaceBuilder(IPartitioner partitioner, IReleasable releasable, INewLogger logger)
    {
        this.partitioner = partitioner;
        m_logger = logger;
        abortChecker = releasable;
    }

    public void Dispose()
    {
        // Releases the index contents by replacing the tree. minZ and maxZ keep their values until
        // the next BuildTree.
        rTree = new RTree<ITriangle>();
    }

    /// <summary>
    /// Keeps the triangles that no other triangle covers from above, the partitions checked in parallel.
    /// </summary>
    public IList<ITriangle> Filter(IList<ITriangle> triangles)
    {
        // The tree must exist before partitioning, because every worker task queries it. The
        // finally block empties it even when a task throws.
        try
        {
            BuildTree(triangles);
            IList<IList<ITriangle>> partitions = partitioner.Partition(triangles);
            // Step size is the triangle count; each checked triangle adds a child step of one.
            EnvStep step = m_logger.StartNewStep(triangles.Count);
            IList<ITriangle> result = CheckExteriorPoints(partitions, step);
            m_logger.FinishStep(step);
            return result;
        }
        finally
        {
            Dispose();
        }
    }

    /// <summary>
    /// Runs one task per partition over the shared tree and concatenates the surviving triangles in
    /// partition order.
    /// </summary>
    private IList<ITriangle> CheckExteriorPoints(IList<IList<ITriangle>> partitions, EnvStep parentStep)
    {
        Task<IList<ITriangle>>[] partitionTasks = new Task<IList<ITriangle>>[partitions.Count];

        for (int i = 0; i < partitionTasks.Length; i++)
        {
            // Copies the part into a local first, so each lambda captures its own partition rather
            // than the shared loop index.
            var partition = partitions[i];
            partitionTasks[i] = new Task<IList<ITriangle>>(
                () => CheckExteriorPoints(partition, parentStep));
            partitionTasks[i].Start();
        }

        var tasks = partitionTasks;
        // Waits for every task; an exception in any task is rethrown here wrapped in an
        // AggregateException.
        Task.WaitAll(tasks);

        // On abort, all partial results are discarded and an empty list is returned.
        if (IsAborted())
            return new List<ITriangle>();

        return partitionTasks.SelectMany(x => x.Result).ToList();
    }

    private IList<ITriangle> CheckExteriorPoints(IList<ITriangle> patch, EnvStep parentStep)
    {
        List<ITriangle> result = new List<ITriangle>();

        foreach (ITriangle t in patch)
        {
            // An abort seen mid-partition drops this partition's kept triangles as well.
            if (IsAborted())
                return new List<ITriangle>();

            EnvStep step = m_logger.StartNewStep(1, parentStep);

            if (CheckExteriorPoints(t))
                result.Add(t);

            m_logger.FinishStep(step);
        }

        return result;
    }

    private bool IsAborted() => abortChecker.IsReleased();

    /// <summary>
    /// Keeps a triangle that passes IsTriangleValid; otherwise removes it from the shared tree and
    /// disposes it.
    /// </summary>
    private bool CheckExteriorPoints(ITriangle t)
    {
        bool result = IsTriangleValid(t);

        if (!result)
        {
            // Removal means triangles checked later, in any partition, no longer test against this
            // one, so the outcome depends on processing order.
            rTree.Delete(t.Rectangle, t);
            t.Dispose();
        }

        return result;
    }

    public bool IsTriangleValid(ITriangle t)
    {
        // Fails on the first check point that is blocked; a triangle with no check points passes.
        foreach (EnvPoint q in t.GetCheckPoints())
        {
            if (!CheckExteriorPoint(t, q))
                return false;
        }

        return true;
    }

    /// <summary>
    /// Searches for another triangle crossing the segment from q straight down to minZ.
    /// </summary>
    private bool CheckExteriorPoint(ITriangle t, EnvPoint q)
    {
        EnvPoint intersectionPoint;
        // The box spans minZ up to q.Z; the helper takes the upper bound before the lower.
        Rectangle bottomRect =
            GetRectangleFor2DPoint(q, q.Z, (float)minZ);

        EnvLine upperLine
            = new EnvLine(q, new EnvPoint(q.X, q.Y, minZ));

        var cwdp = rTree.Intersects(bottomRect).ToList();
        foreach (ITriangle other in cwdp)
        {
            if (other != t)
            {
                intersectionPoint = other.Intersect(upperLine);

                // Hits within 1e-5 of q are ignored, such as a neighbour sharing that vertex. For
                // q at z=5, a hit at 4.99 lies 0.01 away and rejects the triangle, while a hit at
                // 4.999999 does not.
                if (intersectionPoint is not null
                    && intersectionPoint.DistanceTo(q) > m_topSoilUpgrading)
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Builds a box of ±GlobalTolerance.Value around q in X and Y, spanning the given Z range, with
    /// every bound cast to float for the R-tree.
    /// </summary>
    private Rectangle GetRectangleFor2DPoint(EnvPoint q, double maxZ,
        double minZ)
    {
        double minX = q.X - GlobalTolerance.Value;
        double maxX = q.X + GlobalTolerance.Value;
        double minY = q.Y - GlobalTolerance.Value;
        double maxY = q.Y + GlobalTolerance.Value;
        double minK = minZ;
        double maxK = maxZ;

        return new Rectangle(
            (float)minX, (float)minY, (float)maxX, (float)maxY, (float)minK, (float)maxK);
    }

    public IList<ITriangle> BuildResultingSurface(
        Autodesk.Revit.DB.Document doc,
        IList<ITriangle> patch,
        IList<ITriangle> triangles)
    {
        try
        {
            document = doc;
            // The tree holds the target surface, not the patch, so patch vertices are looked up
            // against it.
            BuildTree(triangles);

            IList<EnvPoint> borderPoints = GetBorderPoints(patch);
            // Vertices are resolved in parallel through GetPatterns. A vertex with no surface
            // above or below it maps to null, and GetPatch drops every triangle that uses it.
            Dictionary<EnvPoint, EnvPoint> otherSurfacePoints
                = GetPattern(borderPoints);

            return GetPatch(patch, otherSurfacePoints);
        }
        finally
        {
            this.Dispose();
        }
    }

    private Dictionary<EnvPoint, EnvPoint> GetPattern(IList<EnvPoint> borderPoints)
    {
        var patterns = GetPatterns(borderPoints);
        return GetRepresentativePattern(patterns);
    }

    private Dictionary<EnvPoint, EnvPoint> GetRepresentativePattern(
        List<Dictionary<EnvPoint, EnvPoint>> patterns)
    {
        // Flattens the per-part maps into one. ToDictionary throws if the same point appears in
        // two parts.
        return patterns.SelectMany(x => x).
            ToDictionary(p => p.Key, p => p.Value);
    }

    /// <summary>
    /// Works like BuildResultingSurface, but retries unmapped vertices once more before building
    /// the patch.
    /// </summary>
    public IList<ITriangle> BuildValidatedSurface(
        Autodesk.Revit.DB.Document doc,
        IList<ITriangle> patch,
        IList<ITriangle> triangles)
    {
        try
        {
            document = doc;
            BuildTree(triangles);

            IList<EnvPoint> borderPoints = GetBorderPoints(patch);
            Dictionary<EnvPoint, EnvPoint> otherSurfacePoints = GetPattern(borderPoints);

            if (IsAnyUpgradingNecessary(otherSurfacePoints))
            {
                Dictionary<EnvPoint, EnvPoint> upgrading 
                    = GetUpgradedPoints(otherSurfacePoints, triangles);
                UpgradePoints(otherSurfacePoints, upgrading);
                // Reloads the triangle set, because GetPatch may classify new triangles against
                // the tree.
                BuildTree(triangles);
            }     

            return GetPatch(patch, otherSurfacePoints);
        }
        finally
        {
            this.Dispose();
        }
    }

    /// <summary>
    /// Copies only non-null replacements for keys already in origin; points still unresolved stay
    /// null.
    /// </summary>
    private void UpgradePoints(Dictionary<EnvPoint, EnvPoint> origin, Dictionary<EnvPoint, EnvPoint> upgrading)
    {
        foreach(var point in upgrading)
        {
            if (point.Value is not null && origin.ContainsKey(point.Key))
            {
                origin[point.Key] = point.Value;

            }
        }
    }

    private Dictionary<EnvPoint, EnvPoint> GetUpgradedPoints(Dictionary<EnvPoint, EnvPoint> points, IList<ITriangle> triangles)
    {
        // Rebuilds the tree from a copy of the same triangle list before the retry.
        var surroundingTriangles = triangles.Select(x => x).ToList();

        BuildTree(surroundingTriangles);

        // Only vertices that mapped to null are examined again.
        var pointsToUpgrade = points.Where(x => x.Value is null).Select(x => x.Key).ToList();

        return PointExaminer(pointsToUpgrade);
    }


    /// <summary>
    /// Each point with the point of the surface (the triangles in the tree) above or below it; null where it finds none.
    /// </summary>
    private Dictionary<EnvPoint, EnvPoint> PointExaminer(IList<EnvPoint> points)
    {
        // ToDictionary throws on a repeated point. Points are examined one after another on the
        // calling thread.
        return points.ToDictionary(point => point, point => FindNearestSurfacePoint(point));
    }

    /// <summary>
    /// The points examined in the partitioner's parts at once, one map per part.
    /// </summary>
    private List<Dictionary<EnvPoint, EnvPoint>> GetPatterns(IList<EnvPoint> points)
    {
        // Each part runs in its own Task.Run, and results come back in part order.
        var tasks = partitioner.Partition(points).Select(part => Task.Run(() => PointExaminer(part))).ToArray();
        Task.WaitAll(tasks);
        return tasks.Select(task => task.Result).ToList();
    }

    private bool IsAnyUpgradingNecessary(Dictionary<EnvPoint, EnvPoint> points)
    {
        return points.Any(x => x.Value is null);
    }

    private IList<ITriangle> GetPatch(IList<ITriangle> patch, Dictionary<EnvPoint, EnvPoint> otherSurfacePoints)
    {
        // Triangles with an unmapped vertex come back as null and are filtered out, so the result
        // can be shorter than the patch.
        return patch.Select(
            x => CreateTriangleWithAlsoBasePointsOn(
                x, otherSurfacePoints)).Where(y => y is not null).ToList();
    }

    private ITriangle CreateTriangleWithAlsoBasePointsOn(
        ITriangle t, Dictionary<EnvPoint, EnvPoint> otherSurfacePoints)
    {
        List<EnvPoint> e = new();

        foreach (EnvPoint q in t.Points)
        {
            // A vertex missing from the map, or mapped to null, rejects the whole triangle.
            if (!otherSurfacePoints.ContainsKey(q)) return null;

            EnvPoint otherPoint = otherSurfacePoints[q];

            if (otherPoint is null) return null;

            e.Add(otherPoint);
        }

        // Mapped points keep the patch vertex's X and Y, so the new triangle has the same
        // footprint at surface heights.
        SurfaceTriangle result = new SurfaceTriangle(e);

        // An Undefined triangle takes its types from the lowest tree triangle at the new centre;
        // any other triangle keeps its own types.
        var newTriangle = t.ExcavationType.Equals(ExcavationType.Undefined)
            ? ClassifyPatchPart(result) : t;

        // When nothing lies under the centre, the new triangle keeps the SurfaceTriangle defaults.
        if (newTriangle is not null)
        {
            result.Type = newTriangle.Type;
            result.ExcavationType = newTriangle.ExcavationType;
        }

        return result;
    }

    private ITriangle ClassifyPatchPart(SurfaceTriangle t)
    {
        ITriangle u;
        GetHeight(t.Center, out u, true);
        return u;
    }

    /// <summary>
    /// Maps each point to the lowest surface height at its XY, or to null. Dictionary.Add throws on
    /// a repeated point.
    /// </summary>
    private Dictionary<EnvPoint, EnvPoint> GetBorderPoints(IList<EnvPoint> borderPoints)
    {
        Dictionary<EnvPoint, EnvPoint> otherSurfacePoints
            = new Dictionary<EnvPoint, EnvPoint>();

        foreach (EnvPoint q in borderPoints)
        {
            double? h
                = GetHeight(q, out var t, skip: true);
            EnvPoint z = h.HasValue
                ? new EnvPoint(q.X, q.Y, h.Value)
                : null;
            otherSurfacePoints.Add(q, z);
        }

        return otherSurfacePoints;
    }

    private IList<EnvPoint> GetBorderPoints(IList<ITriangle> patch)
    {
        // Collects distinct vertices through a HashSet, so the duplicates depend on EnvPoint
        // equality.
        return patch.SelectMany(x => x.Points).ToHashSet().ToList();
    }


    /// <summary>
    /// Loads a triangle set without emptying it afterwards, for callers that use
    /// FindNearestSurfacePoint or IsTriangleValid directly.
    /// </summary>
    public void ResetTriangles(IList<ITriangle> triangles)
    {
        BuildTree(triangles);
    }

    /// <summary>
    /// Probes up to 4 rings of 9 offsets. For p=(10,20,5), ring 2 along BasisX samples
    /// (10.001,20,5). The first probe with any hit returns that height under p's own XY.
    /// </summary>
    public EnvPoint FindNearestSurfacePoint(
        EnvPoint p,
        bool skip = true,
        bool withoutInfinite = true)
    {

        // Ring i scales the offsets by 1e-5·10^i: 1e-5, 1e-4, 1e-3 and 1e-2.
        for (int i = 0; i < 4; i++)
        {
            foreach (EnvPoint direction in checkPointDirections)
            {
                // Directions have zero Z, so each probe keeps p.Z, which matters when skip is
                // false.
                EnvPoint pq = p + direction * m_topSoilUpgrading * Math.Pow(10, i);
                double? h = GetHeight(pq, out var t,skip);

                if (h is null)
                {
                    // With withoutInfinite false, the first miss ends the search, so only the
                    // unshifted point is ever tried.
                    if (withoutInfinite)
                        continue;
                    else
                        return null;
                }

                return new EnvPoint(p.X, p.Y, h.Value);
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the lowest height where a vertical segment at p's XY crosses a tree triangle, and
    /// outputs that triangle in ct.
    /// </summary>
    private double? GetHeight(EnvPoint p, out ITriangle ct, bool skip)
    {
        ct = null;
        EnvPoint e;

        // The box spans the whole Z range of the tree.
        var rr = GetRectangleFor2DPoint(p, maxZ);
        // Margins of 0.1 beyond maxZ and minZ make sure triangles at the extremes are crossed.
        // With skip false, the segment stops at p.Z, so only hits at or above p count.
        var rRald = DependencyContainer.GetLineFactory().CreateLine(
            new EnvPoint(p.X, p.Y, maxZ + 0.1), new EnvPoint(p.X, p.Y, skip ? minZ - 0.1 : p.Z));
        var t = rTree.Intersects(rr).ToList();

        double? result = null;
        foreach (ITriangle u in t)
        {
            e = u.Intersect(rRald);

            if (e is not null)
            {
                // Keeps the lowest hit; hits at 7, 3 and 5 give 3. On equal heights the first one
                // found stays.
                if (result is not null && !(e.Z < result.Value)) continue;
                result = e.Z;
                ct = u;
            }
        }

        return result;
    }

    private void BuildTree(IList<ITriangle> triangles)
    {
        rTree = new RTree<ITriangle>();

        // On an empty list the tree stays empty, and minZ and maxZ keep their previous values.
        if (!triangles.Any())
        {
            return;
        }

        foreach (var t in triangles)
        {
            rTree.Add(t.Rectangle, t);
        }

        // Dimension index 2 is Z.
        minZ = rTree.getBounds().get(2).Value.min;
        maxZ = rTree.getBounds().get(2).Value.max;
    }

    /// <summary>
    /// The parameter named minZ is the box's upper Z bound; the lower bound is the minZ field.
    /// </summary>
    private Rectangle
        GetRectangleFor2DPoint(EnvPoint q, double minZ)
    {
        double minX = q.X - GlobalTolerance.Value;
        double maxX = q.X + GlobalTolerance.Value;
        double minY = q.Y - GlobalTolerance.Value;
        double maxY = q.Y + GlobalTolerance.Value;
        double minK = this.minZ;
        double maxK = minZ;

        return new Rectangle(
            (float)minX, (float)minY, (float)maxX, (float)maxY, (float)minK, (float)maxK);
    }

    /// <summary>
    /// Keeps the triangles that can be classified against T. The tree built from T is left loaded
    /// afterwards.
    /// </summary>
    public IList<ITriangle> SelectTrianglesAgainst(
        IList<ITriangle> triangles, IList<ITriangle> T)
    {
        BuildTree(T);
        return TriangleTrimming(triangles);
    }

    /// <summary>
    /// Like BuildValidatedSurface, but the first pass runs sequentially through PointExaminer, and
    /// the tree is not reloaded after the retry.
    /// </summary>
    public IList<ITriangle> BuildBorderedSurface(
        Autodesk.Revit.DB.Document doc,
        IList<ITriangle> patch,
        IList<ITriangle> triangles)
    {
        try
        {
            document = doc;
            BuildTree(triangles);

            IList<EnvPoint> borderPoints = GetBorderPoints(patch);
            Dictionary<EnvPoint, EnvPoint> otherSurfacePoints
                = PointExaminer(borderPoints);

            if (IsAnyUpgradingNecessary(otherSurfacePoints))
            {
                Dictionary<EnvPoint, EnvPoint> upgrading
                    = HandlePointsNotCoveredByTopPoints(otherSurfacePoints, triangles);
                UpgradePoints(otherSurfacePoints, upgrading);
            }

            return GetPatch(patch, otherSurfacePoints);
        }
        finally
        {
            this.Dispose();
        }
    }

    private Dictionary<EnvPoint, EnvPoint> HandlePointsNotCoveredByTopPoints(Dictionary<EnvPoint, EnvPoint> points, IList<ITriangle> triangles)
    {
        var pointsToUpgrade = points.
            Where(x => x.Value is null).
            Select(x => x.Key).ToList();
        var surroundingTriangles = triangles.
            Select(y => y);

        // Reloads the same triangles before the unmapped vertices are examined again.
        BuildTree(surroundingTriangles
            .ToList<ITriangle>());

        return PointExaminer(pointsToUpgrade);
    }

    /// <summary>
    /// Reassigns the types of each triangle in triangles from the surface hits of T at its centre.
    /// </summary>
    public void ClassifyTriangles(
        Autodesk.Revit.DB.Document doc,
        IList<ITriangle> triangles,
        IList<ITriangle> T)
    {
        EnvStep parentStep = m_logger.StartNewStep(triangles.Count, null);

        try
        {
            document = doc;
            BuildTree(T);
            // Each triangle gets its own logger step with no parent.
            IMCT(triangles);
        }
        finally
        {
            m_logger.FinishStep(parentStep);
            this.Dispose();
        }
    }

    /// <summary>
    /// Aborts count as rejection. Triangles of a needed type go through TopTest, all others through
    /// Kutt.
    /// </summary>
    public bool ShouldKeepTriangle(ITriangle t)
    {
        if (IsAborted()) return false;

        if (!neededExcavationTypes.Contains(t.ExcavationType))
            return Kutt(t);

        return TopTest(t);
    }

    /// <summary>
    /// Rejects t when an upside-down triangle of a surface type lies above its centre, or a
    /// bottom-type one lies below it.
    /// </summary>
    private bool TopTest(ITriangle t)
    {
        var s = t.Center;
        var h = s.Z;
        // The box spans from the centre height h up to maxZ.
        var uvi = GetRectangleFor2DPoint(s, maxZ, h);
        var wdp = rTree.Intersects(uvi).Where(

            x => existingExcavationTypes.Contains(x.ExcavationType)

            ).Where(x => x.Type.Equals(TriType.UpsideDown)).ToList();

        var rRAld = new EnvLine(s, new GeometryHelpers().EnvPointWithElevation(s, maxZ));

        foreach (ITriangle y in wdp)
        {
            var wxyz = y.Intersect(rRAld);
            // With h=2, a hit at 2.5 rejects t, while a hit at 2.000000005 falls inside the margin
            // and is ignored.
            if (wxyz is not null && wxyz.Z > h + m_verySmallVerticalDistance)
            {
                return false;
            }
        }

        // Second pass looks downward, from minZ up to h.
        var dbi = GetRectangleFor2DPoint(s, h, minZ);

        var wdp2 = rTree.Intersects(dbi).Where(

            x => existingExcavationTypes.Contains(x.ExcavationType)

            ).Where(x => x.Type.Equals(TriType.Bottom)).ToList();

        // With no bottom-type surface below, the triangle is kept.
        if (!wdp2.Any()) return true;

        var rRAldDown = new EnvLine(s, new GeometryHelpers().EnvPointWithElevation(s, minZ));

        foreach (ITriangle u in wdp2)
        {
            var wxyz = u.Intersect(rRAldDown);
            if (wxyz is not null && wxyz.Z < h - m_verySmallVerticalDistance)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Tests a non-needed triangle against surface triangles beneath its centre; with none beneath
    /// it is kept.
    /// </summary>
    private bool Kutt(ITriangle t)
    {
        var s = t.Center;

        var h = s.Z;
        var dbi = GetRectangleFor2DPoint(s, h, minZ);

        var z = rTree.Intersects(dbi).Where(

            x => !x.Equals(t)

            ).Where(x => existingExcavationTypes.Contains(x.ExcavationType)).ToList();

        if (!z.Any()) return true;

        var rRAldDown = new EnvLine(s, new GeometryHelpers().EnvPointWithElevation(s, minZ));

        foreach (ITriangle u in z)
        {
            var wxyz = u.Intersect(rRAldDown);

            // Only hits at or below h−1e-8 count.
            if (wxyz is not null && !(wxyz.Z > h - m_verySmallVerticalDistance))
            {
                // A surface hit below of type Resulting rejects t at once.
                if (!neededExcavationTypes.Contains(u.ExcavationType))
                    return false;

                // On the ShouldKeepTriangle path t is never a needed type, so this branch runs for
                // each counted hit.
                if (!neededExcavationTypes.Contains(t.ExcavationType))
                {
                    // The box spans from the hit height up to maxZ, excluding t itself.
                    var dbix = GetRectangleFor2DPoint(s, maxZ, wxyz.Z);
                    var z3 = rTree.Intersects(dbix).Where(x => !x.Equals(t))
                        .Where(x => existingExcavationTypes.Contains(x.ExcavationType)).ToList();

                    if (!z3.Any()) return false;

                    var rRAldUp = new EnvLine(
                        new GeometryHelpers().EnvPointWithElevation(s, wxyz.Z),
                        new GeometryHelpers().EnvPointWithElevation(s, maxZ));

                    var wxz = false;
                    foreach (ITriangle y in z3)
                    {
                        var wxy = y.Intersect(rRAldUp);

                        // The hit below must be covered by another surface triangle at least 1e-8
                        // above it; otherwise t is rejected.
                        if (wxy is not null && !(wxy.Z < wxyz.Z + m_verySmallVerticalDistance))
                        {
                            wxz = true;
                            break;
                        }
                    }

                    if (!wxz) return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// True only for a Resulting triangle of Bottom type.
    /// </summary>
    private bool IsUpsideDown(ITriangle t)
    {
        if (t.ExcavationType.Equals(ExcavationType.Resulting))
            return t.Type.Equals(TriType.Bottom);

        return false;
    }

    /// <summary>
    /// For each triangle, collects hits at its centre and copies the types of the triangle
    /// GetBorderedHeight picks.
    /// </summary>
    private void IMCT(IList<ITriangle> t)
    {
        foreach (ITriangle y in t)
        {
            EnvStep step = m_logger.StartNewStep(1, null);

            // On abort, the remaining triangles keep their current types.
            if (IsAborted()) return;

            var jubu = y.Center;

            var grdWr = GetHeights(jubu);

            var heightIsFound = GetBorderedHeight(grdWr);

            m_logger.FinishStep(step);

            // With no pick, the triangle keeps its types.
            if (heightIsFound.Item1 is not null)
            {
                y.ExcavationType = heightIsFound.Item2.ExcavationType;
                y.Type = heightIsFound.Item2.Type;
            }
        }
    }

    /// <summary>
    /// Maps each point to its bordered height, probing offsets in rings as FindNearestSurfacePoint
    /// does; points never resolved map to null, and Add throws on a repeat.
    /// </summary>
    private Dictionary<EnvPoint, EnvPoint> GetBorderedPoints(IList<EnvPoint> jok)
    {
        int i;
        Dictionary<EnvPoint, EnvPoint> otherSurfacePoints = new Dictionary<EnvPoint, EnvPoint>();

        List<ExcavationType> excavatioTypesWhichNeedCheckingUp = new List<ExcavationType>() { ExcavationType.ExistingCut, ExcavationType.ExistingFill };
        foreach (EnvPoint q in jok)
        {
            var found = false;
            for (i = 0; i < 4; i++)
            {
                foreach (EnvPoint direction in checkPointDirections)
                {
                    var jar = q + direction * m_topSoilUpgrading * Math.Pow(10, i);
                    EnvPoint z;
                    // The segment runs from above the shifted probe down to below the original
                    // point, so it is slightly tilted unless the offset is zero.
                    var hery
                        = DependencyContainer.GetLineFactory().CreateLine(new EnvPoint(jar.X, jar.Y, maxZ + 0.1), new EnvPoint(q.X, q.Y, minZ - 0.1));

                    var gjhdf = rTree.Intersects(GetRectangleFor2DPoint(jar, maxZ)).Select(t => (Z: t.Intersect(hery)?.Z, t: t)).Where(x => x.Z is not null).
                        Select(x => (x.Z.Value, x.t)).
                        ToList();

                    if (gjhdf.Any())
                    {
                        var h = GetBorderedHeight(gjhdf);
                        // A pick of ExistingCut or ExistingFill is refused, and probing moves on
                        // to the next offset.
                        if (h.Item2 is not null && !excavatioTypesWhichNeedCheckingUp.Contains(h.Item2.ExcavationType))
                        {
                            z = h.Item1 is null ? null : new EnvPoint(q.X, q.Y, h.Item1.Value);
                            if (z is not null)
                            {
                                otherSurfacePoints.Add(q, z);
                                found = true;
                                break;
                            }
                        }
                    }
                }

                if (found == true) break;
            }

            if (found == false)
            {
                otherSurfacePoints.Add(q, null);
            }


        }


        return otherSurfacePoints;
    }

    /// <summary>
    /// Picks the highest hit among Cut, Resulting and ExistingCut hits, together with needed-type
    /// hits within 1e-5 of the top surface height. Example: Existing at 3, Fill at 5 and Cut at 4
    /// give Fill at 5. Existing at 3, Resulting at 5 and Cut at 2 give Resulting at 5.
    /// </summary>
    private (double?, ITriangle) GetBorderedHeight(IList<(double, ITriangle)> jdj)
    {
        if (!jdj.Any())
        {
            return (null, null);
        }

        var surface = jdj.Where(x => existingExcavationTypes.Contains(x.Item2.ExcavationType)).ToList();
        var ret = surface.Where(x => neededExcavationTypes.Contains(x.Item2.ExcavationType)).ToList();

        // The 0 fallback applies only when no hit is of a surface type, and then the near-top set
        // is empty anyway.
        var max = surface.Any() ? surface.Max(x => x.Item1) : 0;
        var hfoci
            = ret.Where(x => Math.Abs(x.Item1 - max) < m_topSoilUpgrading).
            ToList();
        var tajf = jdj.Where(x => neededExcavationTypesForUp.Contains(x.Item2.ExcavationType)).ToList();
        var tht = tajf.Concat(hfoci).ToList();
        if (!tht.Any())
        {
            return (null, null);
        }

        // On equal heights the later candidate wins, so near-top hits, which come after the
        // Cut-family hits in the list, take precedence.
        var uz = tht.Aggregate((x, y) => x.Item1 > y.Item1 ? x : y);

        return (uz.Item1, uz.Item2);
    }



    /// <summary>
    /// Returns all hits, not just the lowest, for the first probe offset that crosses anything; an
    /// empty list means all 36 probes missed.
    /// </summary>
    private IList<(double distance, ITriangle tr)> GetHeights(EnvPoint jubu)
    {
        for (int i = 0; i < 4; i++)
        {
            foreach (EnvPoint direction in checkPointDirections)
            {
                var jar = jubu + direction * m_topSoilUpgrading * Math.Pow(10, i);

                var uvi = GetRectangleFor2DPoint(jar, maxZ);
                // Tilted like the segment in GetBorderedPoints: from above the probe down to below
                // the centre.
                var ald = DependencyContainer.GetLineFactory().CreateLine(new EnvPoint(jar.X, jar.Y, maxZ + 0.1), new EnvPoint(jubu.X, jubu.Y, minZ - 0.1));

                var errorTrs = rTree.Intersects(uvi)

                    .Select(t => (Z: t.Intersect(ald)?.Z, t: t))

                    .Where(x => x.Z is not null)

                    .Select(x => (x.Z.Value, x.t))

                    .ToList();
                if (errorTrs.Any())
                {
                    return errorTrs;
                }

            }
        }

        return new List<(double, ITriangle)>();
    }

    private IList<ITriangle> TriangleTrimming(IList<ITriangle> triangles)
    {
        return triangles.Where(IsPossibleToClassify).ToList();
    }

    /// <summary>
    /// Bottom-type triangles are always kept; any other triangle needs a surface above or below its
    /// centre.
    /// </summary>
    private bool IsPossibleToClassify(ITriangle t)
    {
        if (!t.Type.Equals(TriType.Bottom))
        {
            return GetHeight(t.Center, out var uvi, skip: true).HasValue;
        }

        return true;
    }

}
