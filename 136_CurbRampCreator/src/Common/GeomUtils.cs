/*
 * Geometry helpers for the curb ramp tools, built on the Revit API. SortByLoops groups loose
 * curves into chains by walking from each curve to a neighbour whose padded bounding box touches
 * it, found through an R-tree. ReorderByNesting then orders those loops by containment, using
 * IsInside, which flattens loops to z = 0 and counts ray crossings in IsPointInsideBoundaries. The
 * remaining methods wrap Curve.Intersect result checks, make DirectShape wireframes, orient closed
 * loops, and snap points to the nearest sketch curve.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;

namespace CurbRampCreator.Common;

public static class GeomUtils
{
    /// <summary>
    /// Returns the first top-level Mesh in the element's default geometry, or null if there is
    /// none; meshes nested inside geometry instances are not searched.
    /// </summary>
    public static Mesh GetMesh(Element elem)
    {
        var geomElem = elem.get_Geometry(new Options());
        var mesh = geomElem.FirstOrDefault(o => o is Mesh) as Mesh;
        return mesh;
    }

    /// <summary>
    /// Builds a Generic Model wireframe holding one curve. It changes the document, so it must run
    /// inside an open transaction; a null curve returns null before anything is created.
    /// </summary>
    public static DirectShape CreateDirectShape(Document doc, Curve curve)
    {
        if (curve == null) return null;
        var wireframeBuilder = new WireframeBuilder();
        var categoryId = new ElementId(BuiltInCategory.OST_GenericModel);
        wireframeBuilder.AddCurve(curve);
        var directShape = DirectShape.CreateElement(doc, categoryId);
        directShape.SetShape(wireframeBuilder);
        return directShape;
    }

    /// <summary>
    /// Wraps any geometry object as a Generic Model shape; unlike the curve overloads it has no
    /// null guard.
    /// </summary>
    public static DirectShape CreateDirectShape(Document doc, GeometryObject geometryObject)
    {
        var categoryId = new ElementId(BuiltInCategory.OST_GenericModel);
        var directShape = DirectShape.CreateElement(doc, categoryId);
        directShape.SetShape(new List<GeometryObject> { geometryObject });
        return directShape;
    }

    /// <summary>
    /// Puts every curve into one wireframe shape; an empty list returns null and creates no
    /// element.
    /// </summary>
    public static DirectShape CreateDirectShape(Document doc, List<Curve> curveList)
    {
        if (!curveList.Any()) return null;
        var wireframeBuilder = new WireframeBuilder();
        var categoryId = new ElementId(BuiltInCategory.OST_GenericModel);
        curveList.ForEach(curve => wireframeBuilder.AddCurve(curve));
        var directShape = DirectShape.CreateElement(doc, categoryId);
        directShape.SetShape(wireframeBuilder);
        return directShape;
    }

    public static List<List<Curve>> SortByLoops(List<Curve> curveList)
    {
        RTree<Curve> tree = CreateRTree(curveList);
        var handledSet = new HashSet<Curve>();

        var currCurve = curveList[0];
        handledSet.Add(currCurve);

        var currLoop = new List<Curve>();
        currLoop.Add(currCurve);


        var loopList = new List<List<Curve>>();
        // Runs until every curve has been placed in some loop; the last loop in progress is only
        // appended after the loop ends.
        while (handledSet.Count != curveList.Count)
        {
            var currRect = CreateBoundingBox(currCurve);
            // Neighbours are curves whose padded boxes intersect or contain the current box, so
            // adjacency is spatial proximity; it does not check that endpoints actually match.
            var connectedList = tree.Intersects(currRect).Union(tree.Contains(currRect)).ToList();

            // Takes the first unhandled neighbour in R-tree order and appends it unchanged, with
            // its direction as given.
            var nextCurve = connectedList.FirstOrDefault(curve => curve != currCurve && !handledSet.Contains(curve));
            if (nextCurve != null)
            {
                handledSet.Add(nextCurve);
                currLoop.Add(nextCurve);
                currCurve = nextCurve;
            }
            else
            {
                // Only reached when no unhandled neighbour other than currCurve was found, so this match
                // adds nothing the first search missed.
                nextCurve = connectedList.FirstOrDefault(curve => curve != currCurve && !handledSet.Contains(curve) && curve.GetEndPoint(0).IsAlmostEqualTo(currCurve.GetEndPoint(1)));
                if (nextCurve != null)
                {
                    handledSet.Add(nextCurve);
                    // The reversed copy is what enters the loop and becomes the next search
                    // origin.
                    currLoop.Add(nextCurve.CreateReversed());
                    currCurve = nextCurve.CreateReversed();
                }
                else
                {
                    // No unhandled neighbour, so the chain is closed; a copy is stored because
                    // currLoop is cleared and reused for the next chain.
                    loopList.Add(new List<Curve>(currLoop));
                    currLoop.Clear();
                    // Seeds the next chain with the first unhandled curve in input order.
                    currCurve = curveList.FirstOrDefault(curve => !handledSet.Contains(curve));
                    if (currCurve != null)
                    {
                        currLoop.Add(currCurve);
                        handledSet.Add(currCurve);
                    }
                }
            }
        }

        loopList.Add(currLoop);

        return loopList;
    }

    /// <summary>
    /// Indexes each curve under its padded bounding box so SortByLoops can find nearby curves
    /// without comparing every pair.
    /// </summary>
    private static RTree<Curve> CreateRTree(List<Curve> curveList)
    {
        var tree = new RTree<Curve>();
        curveList.ForEach(curve =>
        {
            var rect = CreateBoundingBox(curve);
            tree.Add(rect, curve);
        });
        return tree;
    }

    /// <summary>
    /// Computes the box from tessellated points, so curved segments are covered by their sampled
    /// shape. Each side is padded by 0.1 so curves that only touch at an endpoint still get
    /// overlapping boxes. Coordinates are narrowed to float for the R-tree.
    /// </summary>
    private static Rectangle CreateBoundingBox(Curve curve)
    {
        var points = curve.Tessellate();
        var minX = points.Min(point => point.X) - 0.1;
        var maxX = points.Max(point => point.X) + 0.1;
        var minY = points.Min(point => point.Y) - 0.1;
        var maxY = points.Max(point => point.Y) + 0.1;
        var minZ = points.Min(point => point.Z) - 0.1;
        var maxZ = points.Max(point => point.Z) + 0.1;
        var rect = new Rectangle((float)minX, (float)minY, (float)maxX, (float)maxY, (float)minZ, (float)maxZ);
        return rect;
    }

    /// <summary>
    /// Peels loops from the outside in: each pass takes every loop that lies inside no other
    /// remaining loop, reverses its curve order and appends it. A pass that finds no such loop
    /// takes all remaining loops at once.
    /// </summary>
    public static List<List<Curve>> ReorderByNesting(Document document, List<List<Curve>> curveLoops)
    {
        var sortedLoops = new List<List<Curve>>();
        var unsortedLoops = new List<List<Curve>>();
        unsortedLoops.AddRange(curveLoops);
        var count = 0;
        while (unsortedLoops.Any())
        {
            var loopCandidates = new List<List<Curve>>();
            for (var index = 0; index < unsortedLoops.Count; index++)
            {
                var targetLoop = unsortedLoops[index];

                if (unsortedLoops.Where((_, i) => i != index).Any(loop => IsInside(document, targetLoop, loop)))
                {
                    continue;
                }

                loopCandidates.Add(targetLoop);
            }

            if (!loopCandidates.Any())
            {
                // Takes all remaining loops when every one of them encloses another, for example
                // two loops that each count as inside the other.
                loopCandidates.AddRange(unsortedLoops);
            }

            if (loopCandidates.Any())
            {
                // Each loop's curve order is reversed, but the curves themselves are not, so their
                // start and end points stay as they were.
                sortedLoops.AddRange(loopCandidates.Select(loopList => loopList.AsEnumerable().Reverse()).Select(loop => loop.ToList()).ToList());
                // Removal matches by list reference, which works because the candidates are the
                // same list objects held in unsortedLoops.
                loopCandidates.ForEach(loopCandidate => unsortedLoops.Remove(loopCandidate));
                count++;
            }
        }

        return sortedLoops;
    }

    /// <summary>
    /// Tests whether curveLoop2 lies within curveLoop1 in plan. Every tessellated point of
    /// curveLoop2 is dropped to z = 0 and tested against curveLoop1's flattened curves, and the
    /// result is true when inside points are at least as many as outside points. A tie, or no
    /// points at all, counts as inside.
    /// </summary>
    public static bool IsInside(Document document, IList<Curve> curveLoop1, IList<Curve> curveLoop2)
    {
        var points = curveLoop2.SelectMany(curve => curve.Tessellate()).Select(point => SetElevation(point)).ToList();
        // Boundary curves whose flattening throws come back as null and are dropped, so they take
        // no part in the crossing count.
        var vertCurveList = curveLoop1.Select(FlatCurve).Where(curve => curve != null).ToList();
        var overlap = points.Select(point => IsPointInsideBoundaries(document, point, vertCurveList));
        var insideCount = overlap.Count(isInside => isInside);
        var outsideCount = overlap.Count(isInside => !isInside);

        var t1 = insideCount >= outsideCount;
        
        return t1;
    }

    /// <summary>
    /// Rebuilds the curve as a Hermite spline through its tessellated points at z = 0; any
    /// exception from spline creation yields null.
    /// </summary>
    public static Curve FlatCurve(Curve curve)
    {
        try
        {
            return HermiteSpline.Create(curve.Tessellate().Select(point => new XYZ(point.X, point.Y, 0)).ToList(), false);
        }
        catch
        {
            return null;
        }
    }
    
    public static XYZ SetElevation(XYZ point, double elevation = 0)
    {
        var t = new XYZ(point.X, point.Y, elevation);
        return t;
    }

    /// <summary>
    /// Ray casting: a segment of length 1000 runs from the point along +X (or −X when reversed).
    /// Distinct hit points are gathered, and an odd count means inside. Example: a point inside a
    /// square hits only the far edge, which is 1 hit, so inside. A point left of the square hits
    /// both edges, which is 2 hits, so outside.
    /// </summary>
    public static bool IsPointInsideBoundaries(Document document, XYZ point, List<Curve> boundaryList, bool reversed = false)
    {
        Line border = reversed ? Line.CreateBound(point, point + XYZ.BasisX.Negate() * 1000) : Line.CreateBound(point, point + XYZ.BasisX * 1000);
        List<XYZ> intersections = new List<XYZ>();
        foreach (Curve curve in boundaryList)
        {
            List<XYZ> overlapIntersectionList = new List<XYZ>();
            // Parses the host application's version number for every boundary curve to choose
            // which Intersect overload to use.
            var versionStr = Convert.ToInt32(document.Application.VersionNumber);
            if (versionStr < 2027)
            {
                overlapIntersectionList = CurveIntersectCurveList_2024(border, curve);
            }
            else
            {
                overlapIntersectionList = CurveIntersectCurve_2024(border, curve);
            }

            foreach (XYZ intersection in overlapIntersectionList)
            {
                // Hits that nearly coincide are kept once, so a ray passing through a shared
                // corner of two boundary curves is counted a single time.
                if (!intersections.Any(isNearBy => isNearBy.IsAlmostEqualTo(intersection)))
                {
                    intersections.Add(intersection);
                }
            }
        }

        var t = intersections.Count % 2 != 0;
        return t;
    }

    /// <summary>
    /// Uses the detailed-result overload and keeps overlap points only when the result is Overlap;
    /// otherwise it returns an empty list.
    /// </summary>
    internal static List<XYZ> CurveIntersectCurve_2024(Curve curve1, Curve curve2)
    {
        List<XYZ> intersectionList = new List<XYZ>();
        var curveIntersectResultOption = CurveIntersectResultOption.Detailed;
        var result = curve1.Intersect(curve2, curveIntersectResultOption);
        if (result.Result == SetComparisonResult.Overlap)
        {
            if (result.GetOverlaps().Count > 0)
            {
                intersectionList = result.GetOverlaps().Select(t => t.Point).ToList();
            }
        }
        return intersectionList;
    }
    
    /// <summary>
    /// Same as the detailed variant above, but also accepts Subset and Superset results.
    /// </summary>
    internal static List<XYZ> CurveIntersectCurve_2027(Curve curve1, Curve curve2)
    {
        List<XYZ> intersectionList = new List<XYZ>();
        var curveIntersectResultOption = CurveIntersectResultOption.Detailed;
        var result = curve1.Intersect(curve2, curveIntersectResultOption);
        if (result.Result == SetComparisonResult.Overlap || result.Result == SetComparisonResult.Subset || result.Result == SetComparisonResult.Superset)
        {
            if (result.GetOverlaps().Count > 0)
            {
                intersectionList = result.GetOverlaps().Select(t => t.Point).ToList();
            }
        }

        return intersectionList;
    }
    
    /// <summary>
    /// True only for Overlap, Subset or Superset; Equal and the empty or disjoint results give
    /// false.
    /// </summary>
    internal static bool IsCurveIntersectCurve(Curve curve1, Curve curve2)
    {
        var curveIntersectResultOption = CurveIntersectResultOption.Simple;
        var result = curve1.Intersect(curve2, curveIntersectResultOption);
        var t = result.Result == SetComparisonResult.Superset || result.Result == SetComparisonResult.Subset || result.Result == SetComparisonResult.Overlap;
        return t;
    }
    
    /// <summary>
    /// True for every result except the three empty cases and Disjoint, so Equal also counts as an
    /// intersection.
    /// </summary>
    internal static bool IsCurveIntersectCurveBool(Curve curve1, Curve curve2)
    {
        var curveIntersectResultOption = CurveIntersectResultOption.Simple;
        var result = curve1.Intersect(curve2, curveIntersectResultOption);
        var t = result.Result != SetComparisonResult.LeftEmpty && result.Result != SetComparisonResult.RightEmpty && result.Result != SetComparisonResult.BothEmpty &&
                result.Result != SetComparisonResult.Disjoint;
        return t;
    }
    
    /// <summary>
    /// Returns only the first overlap point, or null when the result is not Overlap or has no
    /// overlaps.
    /// </summary>
    internal static XYZ CurveIntersectCurve_2026(Curve curve1, Curve curve2)
    {
        XYZ overlapIntersectionList = null!;
        var curveIntersectResultOption = CurveIntersectResultOption.Detailed;
        var result = curve1.Intersect(curve2, curveIntersectResultOption);
        if (result.Result == SetComparisonResult.Overlap)
        {
            if (result != null!)
            {
                if (result.GetOverlaps().Count > 0)
                {
                    overlapIntersectionList = result.GetOverlaps().ElementAt(0).Point;
                }
            }
        }
        return overlapIntersectionList;
    }

    /// <summary>
    /// Uses the out-array overload; points come back only for an Overlap result with a non-empty
    /// array, otherwise the list is empty.
    /// </summary>
    internal static List<XYZ> CurveIntersectCurveList_2024(Curve curve1, Curve curve2)
    {
        List<XYZ> overlapIntersectionList = new List<XYZ>();
        IntersectionResultArray resultArray = null!;
        var result = curve1.Intersect(curve2, out resultArray);
        if (result == SetComparisonResult.Overlap)
        {
            if (resultArray != null!)
            {
                if (resultArray.Size > 0)
                {
                    overlapIntersectionList = resultArray.Cast<IntersectionResult>().Select(t => t.XYZPoint).ToList();
                }
            }
        }
        return overlapIntersectionList;
    }

    /// <summary>
    /// Out-array variant that also collects points for Subset and Superset results.
    /// </summary>
    internal static List<XYZ> CurveIntersectCurveList_2025(Curve curve1, Curve curve2)
    {
        List<XYZ> overlapIntersectionList = new List<XYZ>();
        IntersectionResultArray resultArray = null!;
        var result = curve1.Intersect(curve2, out resultArray);
        switch (result)
        {
            case SetComparisonResult.Overlap:
            case SetComparisonResult.Subset:
            case SetComparisonResult.Superset:
            {
                if (resultArray != null!)
                {
                    if (resultArray.Size > 0)
                    {
                        overlapIntersectionList = resultArray.Cast<IntersectionResult>().Select(t => t.XYZPoint).ToList();
                    }
                }

                break;
            }
        }

        return overlapIntersectionList;
    }
    
    /// <summary>
    /// Ignores the intersection points and reports only whether the result is Overlap, Subset or
    /// Superset.
    /// </summary>
    internal static bool IsCurveIntersectCurveList(Curve curve1, Curve curve2)
    {
        IntersectionResultArray resultArray = null!;
        var result = curve1.Intersect(curve2, out resultArray);
        switch (result)
        {
            case SetComparisonResult.Overlap:
            case SetComparisonResult.Subset:
            case SetComparisonResult.Superset:
            {
                return true;
            }
        }

        return false;
    }
    
    internal static bool IsCurveIntersectCurveListBool(Curve curve1, Curve curve2)
    {
        IntersectionResultArray resultArray = null!;
        var result = curve1.Intersect(curve2, out resultArray);
        var t = result != SetComparisonResult.LeftEmpty && result != SetComparisonResult.RightEmpty && result != SetComparisonResult.BothEmpty &&
                result != SetComparisonResult.Disjoint;
        return t;
    }
    
    /// <summary>
    /// Returns the first intersection point of an Overlap result, or null.
    /// </summary>
    internal static XYZ CurveIntersectCurveList_2026(Curve curve1, Curve curve2)
    {
        XYZ overlapIntersectionList = null!;
        IntersectionResultArray resultArray = null!;
        var result = curve1.Intersect(curve2, out resultArray);
        if (result == SetComparisonResult.Overlap)
        {
            if (resultArray != null!)
            {
                if (resultArray.Size > 0)
                {
                    overlapIntersectionList = resultArray[0].XYZPoint;
                }
            }
        }
        return overlapIntersectionList;
    }

    /// <summary>
    /// CurveLoop.Create throws unless the curves are contiguous. If the loop is counterclockwise
    /// about +Z, each curve is reversed and the order flipped, so each end still meets the next
    /// start.
    /// </summary>
    public static IEnumerable<Curve> OrderClockwise(IEnumerable<Curve> curveList)
    {
        var curveLoop = CurveLoop.Create(curveList.ToList());
        var result = curveLoop.IsCounterclockwise(XYZ.BasisZ) ? curveLoop.Select(curve => curve.CreateReversed()).Reverse() : curveLoop.ToList();
        return result;
    }

    /// <summary>
    /// Mirror of OrderClockwise: it keeps a counterclockwise loop and reverses a clockwise one.
    /// </summary>
    public static IEnumerable<Curve> OrderCounterClockwise(IEnumerable<Curve> curveList)
    {
        var curveLoop = CurveLoop.Create(curveList.ToList());
        var result = curveLoop.IsCounterclockwise(XYZ.BasisZ) ? curveLoop.ToList() : curveLoop.Select(curve => curve.CreateReversed()).Reverse();
        return result;
    }

    /// <summary>
    /// Drops the point to the first sketch curve's start elevation and keeps the nearest projection
    /// onto any curve. The projection is returned at the source Z only when its distance lies
    /// strictly between 0.0001 and runningLength, otherwise null. Example: with runningLength 5, a
    /// nearest distance of 3 returns a point and 6 returns null. An empty list throws at First().
    /// </summary>
    public static XYZ ExtendPointsToBoundary(XYZ srcPoint, double runningLength, List<Curve> allSketchCurves)
    {
        double minDist = double.MaxValue;
        XYZ res = null!;
        var pt = new XYZ(srcPoint.X, srcPoint.Y, allSketchCurves.First().GetEndPoint(0).Z);

        XYZ proj = XYZ.Zero;
        foreach (var crv in allSketchCurves)
        {
            var intersections = crv.Project(pt);
            // Zero distances are skipped, so a curve the point already lies on cannot be the
            // target.
            if (intersections.Distance > 0)
            {
                if (intersections.Distance < minDist)
                {
                    minDist = intersections.Distance;
                    proj = intersections.XYZPoint;
                }
            }
        }

        if (minDist != double.MaxValue && minDist > 0.0001 && minDist < runningLength)
        {
            res = new XYZ(proj.X, proj.Y, srcPoint.Z);
        }
        return res;
    }
}
