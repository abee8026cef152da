/*
 * Computes bottom and top outline points for a chain of joined Revit walls, plus copies of those
 * points shifted to either side. All work happens in the constructor. It takes the first group
 * found by WallProfileBuilder and gets each wall's solids without inserts. GetLocationProfile
 * turns each wall into bottom and top point lists, which are appended in segment order.
 * FindSidePoints then offsets every profile point sideways along its wall's location curve. The
 * application's FailuresProcessing event is handled by FailuresHandler only while the constructor
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace WallCastCreator.Common;

public class WallProfileCreator
{
    /// <summary>
    /// Bottom and top points of every wall in the group, concatenated in segment order; these lists
    /// stay empty if the constructor returns early.
    /// </summary>
    public List<XYZ> BottomLocationProfile = new List<XYZ>();
    public List<XYZ> TopLocationProfile = new List<XYZ>();
    
    /// <summary>
    /// Side lists filled from FindSidePoints; a profile point with no location curve within
    /// tolerance gets no side point, so these can be shorter than the location profiles.
    /// </summary>
    public List<XYZ> LeftBottomProfile = new List<XYZ>();
    public List<XYZ> RightBottomProfile = new List<XYZ>();
    public List<XYZ> LeftTopProfile = new List<XYZ>();
    public List<XYZ> RightTopProfile = new List<XYZ>();
    

    public WallProfileCreator(List<Wall> walls, ElementId voidId = null, double profileWidth = -1)
    {
        // With no walls, every list stays empty and no failure handler is attached.
        if (!CollectionChecks.HasElements(walls)) return;
        var doc = walls.First().Document;
        doc.Application.FailuresProcessing += FailuresHandler.ProcessFailures;
        var joinsAnalyzer = new WallProfileBuilder(walls);
        // Only the first group is processed; walls in other groups are ignored.
        var wallsGroup = joinsAnalyzer.Groups.First();

        var joinedWallsLocationCurves =
            RevitGeometry.GetFacesHeightLimit(wallsGroup.Segments.Select(x => x.Wall).ToList(), false);

        var solids = new List<(Wall Wall, List<Solid> Solids)>();
        foreach (var wall in wallsGroup.Segments.Select(x => x.Wall))
        {
            var wallSolids = GeometryExtensions.GetWallSolidsWithoutInserts(wall, voidId, true, true, true, false);
            solids.Add((wall, wallSolids));
        }

        foreach (var item in solids)
        {
            // The first and last walls of the chain are the open ends, so GetLocationProfile also
            // adds their end-face points.
            var isEdgeWall = solids.IndexOf(item).Equals(0) || solids.IndexOf(item).Equals(solids.Count - 1);
            var profile = GetLocationProfile(item, joinedWallsLocationCurves, isEdgeWall);
            BottomLocationProfile.AddRange(profile.First());
            TopLocationProfile.AddRange(profile.Last());
        }

        var sidePoints = FindSidePoints(wallsGroup.Segments.Select(x => x.Wall).ToList(), BottomLocationProfile,
            TopLocationProfile, joinedWallsLocationCurves, profileWidth);
        LeftTopProfile = sidePoints.topLeft;
        RightTopProfile = sidePoints.topRight;
        LeftBottomProfile = sidePoints.bottomLeft;
        RightBottomProfile = sidePoints.bottomRight;

        doc.Application.FailuresProcessing -= FailuresHandler.ProcessFailures;
    }

    /// <summary>
    /// Returns a two-item list, bottom points first and top points second, both ordered along the
    /// wall's trimmed location curve.
    /// </summary>
    List<List<XYZ>> GetLocationProfile((Wall Wall, List<Solid> Solids) item, List<(Wall Wall, Curve TrimmedCurve)> wallTrimmedCurves, bool isEdgeWall)
    {
        var center = wallTrimmedCurves.FirstOrDefault(x => x.Wall.Id.Equals(item.Wall.Id)).TrimmedCurve;
        // The clone is extended by 0.25 at both ends, so face filtering also catches faces at the
        // curve's ends.
        var curve = GeometryExtensions.ExtendCurve(center.Clone(), 0.25);

        var mainFaces = item.Solids.SelectMany(x => x.Faces.Cast<Face>())
            .ToList();
        var cutFaces = RevitGeometry.FilterFacesAlongCurve(curve, item.Solids, false);
        // Cut faces, and then those returned by GetFacesConcurrently, are removed from the wall's
        // faces; the downward rays below hit only what remains.
        mainFaces = mainFaces.Except(cutFaces).ToList();
        mainFaces = mainFaces.Except(RevitGeometry.GetFacesConcurrently(mainFaces)).ToList();
        
        var (top, bottom) = RevitGeometry.SplitFacesByEdgeDirection(mainFaces, cutFaces);

        var topPoints = RevitGeometry.GetFaceIntersectionPoints(top, cutFaces, curve);
        var bottomPoints = RevitGeometry.GetFaceIntersectionPoints(bottom, cutFaces, curve);

        topPoints = RevitGeometry.GetSolidVertices(topPoints);
        bottomPoints = RevitGeometry.GetSolidVertices(bottomPoints);

        var allPoints = new List<XYZ>();
        allPoints.AddRange(topPoints.Select(x => x));
        allPoints.AddRange(bottomPoints.Select(x => x));
        allPoints = CurveUtils.CleanPoints(allPoints, 0.0032808398950131233);

        // Points from face intersections are marked as non-edge so that DistinctPointsByDistance
        // gives way to the sampled curve points on ties.
        var junctionsPoints = allPoints.Select(xyz => (false, xyz)).ToList();
        var wallJunctionsEdges = GeometryExtensions.SampleCurvePoints(center, 0.5).ToList();
        var pointsOnEdges = new List<(bool, XYZ)>();

        foreach (var edge in wallJunctionsEdges)
        {
            var count = wallJunctionsEdges.IndexOf(edge);
            // Only the first and last sample points, which are the curve's ends, are marked as
            // edge points.
            var isEdge = count.Equals(0) || count.Equals(wallJunctionsEdges.Count - 1);
            pointsOnEdges.Add((isEdge, edge));
        }

        pointsOnEdges.AddRange(junctionsPoints);
        // Points are ordered along the direction from the start to the end of the centre curve.
        // DistinctPointsByDistance only compares neighbours in this order.
        var alongWall = center.GetEndPoint(1) - center.GetEndPoint(0);
        pointsOnEdges = pointsOnEdges.OrderBy(x=>x.Item2.DotProduct(alongWall)).ToList();
        // Candidate points closer than 0.0164 to their predecessor are merged;
        // DistinctPointsByDistance decides which of each pair survives.
        pointsOnEdges = DistinctPointsByDistance(pointsOnEdges, 0.016404199475065617);
        
        var sortedPoints = pointsOnEdges.Select(x => x.Item2).ToList();
        
        
        var bottomPointsFinal = new List<XYZ>();
        var topPointsFinal = new List<XYZ>();
        foreach (var sortedPoint in sortedPoints)
        {
            // A ray is cast straight down from each candidate into the remaining faces. Hits with
            // equal Z are collapsed and sorted upward, so the lowest hit becomes the bottom point
            // and the highest the top point. Example: hits at Z 10, 0 and 3 give bottom 0 and top
            // 10. Points with no hit are skipped.
            var orderedPoints = RevitGeometry.IntersectFaces(mainFaces, sortedPoint, XYZ.BasisZ.Negate())
                .Select(x => x.Item1).ToList();
            if(!CollectionChecks.HasElements(orderedPoints)) continue;
            orderedPoints = orderedPoints.GroupBy(xyz => xyz.Z)
                .Select(xyzs => xyzs.First()).OrderBy(xyz => xyz.Z).ToList();
            bottomPointsFinal.Add(orderedPoints.First());
            topPointsFinal.Add(orderedPoints.Last());
        }

        if (isEdgeWall)
        {
            var (Bottom, Top) = WallProfileBuilder2.GetWallSidePoints(item);
            if (Bottom.Any())
            {
                bottomPointsFinal.AddRange(Bottom);
                // Re-sorting by the projection on the start-to-end direction puts the added end
                // points in their place along the wall.
                bottomPointsFinal = bottomPointsFinal.OrderBy(x => x.DotProduct(alongWall)).ToList();
            }

            if (Top.Any())
            {
                topPointsFinal.AddRange(Top);
                topPointsFinal = topPointsFinal.OrderBy(x => x.DotProduct(alongWall)).ToList();
            }
        }

        // Bottom and top are cleaned separately, so their lengths can differ.
        var xBottom = CurveUtils.CleanPoints(bottomPointsFinal, 0.0032808398950131233);
        var xTop = CurveUtils.CleanPoints(topPointsFinal, 0.0032808398950131233);
        return new List<List<XYZ>>
        {
            xBottom,
            xTop
        };
    }

    /// <summary>
    /// Changes the given list in place and returns the same instance. When two neighbours lie
    /// closer than the tolerance, an edge point beats a non-edge point. If both are edge points,
    /// the later one is kept; if neither is, the earlier one is kept. The index does not advance
    /// after a removal, so a run of close points collapses step by step.
    /// </summary>
    public static List<(bool IsEdge, XYZ xyz)> DistinctPointsByDistance(
        List<(bool IsEdge, XYZ xyz)> points,
        double tolerance = 0.0032808398950131233)
    {
        if(!CollectionChecks.HasElements(points)) return new List<(bool IsEdge, XYZ xyz)>();
        if (points.Count.Equals(1)) return points;
        
        try
        {
            // Example with tolerance 0.0164 and no edge points at 0, 0.01 and 0.02 along a line:
            // 0.01 is removed, then 0.02 is compared with 0 and kept.
            for (int i = 1; i < points.Count; )
            {
                var distance = points[i].xyz.DistanceTo(points[i - 1].Item2);

                if (distance < tolerance)
                {
                    if (points[i].IsEdge && !points[i - 1].IsEdge)
                        points.RemoveAt(i - 1);
                    else if (!points[i].IsEdge && points[i - 1].IsEdge)
                        points.RemoveAt(i);
                    else if (points[i].IsEdge && points[i - 1].IsEdge)
                        points.RemoveAt(i - 1);
                    else
                        points.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }
        catch (Exception)
        {
        }

        return points;
    }

    public static (List<XYZ> bottomLeft, List<XYZ> bottomRight, List<XYZ> topLeft, List<XYZ> topRight) FindSidePoints(
        List<Wall> walls, List<XYZ> bottomProfile, List<XYZ> topProfile,
        List<(Wall Wall, Curve TrimmedCurve)> wallTrimmedCurves, double profileWidth)
    {
        var padding = 0.0;
        
        // With no usable width, padding is the widest wall plus 0.1. Example: widths 0.5 and 0.8
        // give 0.9, so each side lies 0.45 from the profile.
        if(profileWidth <= 0)
        {
            var threshold = 0.1;
            padding = walls.Max(x => x.Width) + threshold;
        }
        else
        {
            padding = profileWidth;
        }
        
        var bottomLeft = new List<XYZ>();
        var bottomRight = new List<XYZ>();
        var topLeft = new List<XYZ>();
        var topRight = new List<XYZ>();

        foreach (var point in bottomProfile)
        {
            Curve intersectingCurve = null;
            // The point is moved to Z 0 before projecting onto each trimmed curve. The loop does
            // not stop at a match, so the last curve within tolerance wins at shared joints.
            foreach (var (wall, trimmedCurve) in wallTrimmedCurves)
            {
                try
                {
                    var detect = trimmedCurve.Project(GeometryExtensions.WithZ(point, 0));
                    if (detect is not null)
                    {
                        var dist = detect.Distance <= 0.0032808398950131233;
                        if (dist)
                        {
                            intersectingCurve = trimmedCurve.Clone();
                        }

                    }
                }
                catch (Exception)
                {
                }
            }
            

            if (intersectingCurve != null)
            {
                var point2 = intersectingCurve.Project(GeometryExtensions.WithZ(point, 0)).XYZPoint;
                var intersectingCurveTangent = RevitGeometry.GetCurveTangentAtPoint(point2, intersectingCurve, false);
                // Tangent × Z points right of the curve direction. Example: a tangent along +X
                // gives -Y. Negating it puts the "left" point at +Y, to the left of travel.
                var leftDir = intersectingCurveTangent.CrossProduct(XYZ.BasisZ);
                var pl = point + leftDir.Negate() * padding / 2;
                var pr = point + leftDir * padding / 2;

                bottomLeft.Add(pl);
                bottomRight.Add(pr);
            }
        }


        // Top points are offset exactly like the bottom points above, using the same padding and
        // curve selection.
        foreach (var point in topProfile)
        {
            Curve intersectingCurve = null;
            foreach (var (wall, trimmedCurve) in wallTrimmedCurves)
            {
                try
                {
                    var detect = trimmedCurve.Project(GeometryExtensions.WithZ(point, 0));
                    if (detect is not null)
                    {
                        var dist = detect.Distance <= 0.0032808398950131233;
                        if (dist)
                        {
                            intersectingCurve = trimmedCurve.Clone();
                        }

                    }
                }
                catch (Exception)
                {
                }
            }
            

            if (intersectingCurve != null)
            {
                var point2 = intersectingCurve.Project(GeometryExtensions.WithZ(point, 0)).XYZPoint;
                var intersectingCurveTangent = RevitGeometry.GetCurveTangentAtPoint(point2, intersectingCurve, false);
                var leftDir = intersectingCurveTangent.CrossProduct(XYZ.BasisZ);
                var pl = point + leftDir.Negate() * padding / 2;
                var pr = point + leftDir * padding / 2;
                topLeft.Add(pl);
                topRight.Add(pr);
            }
        }
        
        // Each pair of side lists has one entry per matched profile point, in the profile's order.
        return (bottomLeft, bottomRight, topLeft, topRight);
    }
}
