/*
 * Builds plan outlines for a toposolid. Edges that occur once among its bottom faces and once
 * among its top faces are chained into clockwise loops, and loops that meet a curve from
 * CurveSampling.GetHoles are dropped. The bottom loops and the top loops are then tessellated,
 * flattened to XY and intersected with Clipper2. Each resulting polygon is rebuilt as a closed
 * CurveLoop of straight lines. A recursive helper gathers every non-empty polygon from a Clipper
 * poly tree.
 */
using Autodesk.Revit.DB;
using Clipper2Lib;
using System;
using System.Collections.Generic;
using System.Linq;

internal static class ToposolidOutlines
{
    public static List<CurveLoop> ExtractCurveLoops(this Toposolid topo)
    {
        // Index 0 holds bottom faces and index 1 holds top faces, and the loop below sorts results
        // into outers or inners by that index.
        var list_faces = new List<List<Face>>
            {
                HostObjectUtils.GetBottomFaces(topo).Select(reference => topo.GetGeometryObjectFromReference(reference) as Face).ToList(),
                HostObjectUtils.GetTopFaces(topo).Select(reference => topo.GetGeometryObjectFromReference(reference) as Face).ToList(),
            };
        var holes = CurveSampling.GetHoles(topo);
        var outers = new List<CurveLoop>();
        var inners = new List<CurveLoop>();

        for (int i = 0; i < list_faces.Count; i++)
        {
            // An edge Id seen only once across the set's faces is kept, so edges listed twice,
            // such as shared seams, are dropped. Only loops that are not counterclockwise about +Z
            // go on.
            foreach (var loop in CurveLoopBuilding.ChainCurvesIntoLoops(list_faces[i]
                       .SelectMany(face => face.EdgeLoops.Cast<EdgeArray>().SelectMany(edges => edges.Cast<Edge>())).ToList()
                       .GroupBy(edge => edge.Id).
                       Where(grp => grp.Count() == 1).Select(grp => grp.First()).
                       Select(edge => edge.AsCurve()).ToList()).
                       Where(loop => !loop.IsCounterclockwise(XYZ.BasisZ)).ToList())
            {
                var endPts = loop.Select(c => c.GetEndPoint(0)).ToList();
                var check_is_outer = false;
                foreach (var endPt in endPts)
                {
                    if (check_is_outer) { break; }
                    // An unbound vertical line through the curve's start point. If it overlaps any
                    // hole curve, the whole loop is rejected, and the flag stops all three loops
                    // early.
                    var ray = Line.CreateUnbound(CurveSampling.WithZ(endPt, UnitConstants.ElevationLimitFeet), XYZ.BasisZ.Negate());
                    foreach (var hole in holes)
                    {
                        if (check_is_outer) { break; }
                        foreach (var curve in hole)
                        {
                            if (IntersectionInvoker.RelateTo(ray, curve).Equals(SetComparisonResult.Overlap)) { check_is_outer = true; break; }
                        }
                    }
                }
                if (!check_is_outer)
                {
                    if (i.Equals(0)) { outers.Add(loop); } else { inners.Add(loop); }
                }
            }
        }
        // Clean may shorten a loop, so loops left with fewer than three curves are discarded
        // because they cannot enclose an area.
        outers = outers.Select(l => l.Clean()).Where(l => l.Count() >= 3).ToList();
        inners = inners.Select(l => l.Clean()).Where(l => l.Count() >= 3).ToList();

        return RemoveInnerRegion(topo.Document, outers, inners);
    }


    static List<CurveLoop> RemoveInnerRegion(Document doc, List<CurveLoop> curveloops, List<CurveLoop> innerloops)
    {
        // If either list is null or fails the validity check, the result is empty, so there must
        // be at least one bottom loop and one top loop.
        if (!CollectionChecks.IsValid(curveloops) || !CollectionChecks.IsValid(innerloops)) { return new List<CurveLoop>(); }

        foreach (var curveloop in curveloops)
        {
            // Both sets are turned clockwise so Clipper sees one consistent winding under the
            // NonZero fill rule.
            if (curveloop.IsCounterclockwise(XYZ.BasisZ)) { curveloop.Flip(); }
        }
        foreach (var curveloop in innerloops)
        {
            if (curveloop.IsCounterclockwise(XYZ.BasisZ)) { curveloop.Flip(); }
        }

        var subject = new List<List<PointD>>();
        
        foreach (var curveloop in curveloops)
        {
            // Consecutive curves each tessellate the vertex they share, so points are grouped on
            // XYZ rounded to 3 decimals and only the first of each group is kept, in order. Z is
            // then dropped.
            var r = curveloop.SelectMany(curve => curve.Tessellate()).ToList().GroupBy(pt => new Triple<double, double, double>(Math.Round(pt.X, 3), Math.Round(pt.Y, 3), Math.Round(pt.Z, 3))).Select(grp => grp.First()).ToList().Select(pt => new PointD(pt.X, pt.Y)).ToList();
            subject.Add(r);
        }
        var subclip = new List<List<PointD>>();
        foreach (var curveloop in innerloops)
        {
            var r = curveloop.SelectMany(curve => curve.Tessellate()).ToList().GroupBy(pt => new Triple<double, double, double>(Math.Round(pt.X, 3), Math.Round(pt.Y, 3), Math.Round(pt.Z, 3))).Select(grp => grp.First()).ToList().Select(pt => new PointD(pt.X, pt.Y)).ToList();
            subclip.Add(r);
        }
        var subjectPaths = new PathsD(subject.Select(path => path.ToClipperPath()));
        var clipPaths = new PathsD(subclip.Select(path => path.ToClipperPath()));
        // ClipperD with precision 8 scales coordinates to integers kept to 8 decimal places.
        var c = new ClipperD(8);

        foreach (PathD pathd in clipPaths)
        {
            c.AddClip(pathd);
        }
        foreach (PathD pathd in subjectPaths)
        {
            c.AddSubject(pathd);
        }

        var final = new List<CurveLoop>();

        var polygons = new PathsD();
        
        try
        {
            // The result is the area covered by both the bottom outlines and the top outlines.
            c.Execute(ClipType.Intersection, FillRule.NonZero, polygons);
            
            if (polygons.Any())
            {
                foreach (var item in polygons.Select(polygon => polygon.Select(pt => pt.ToXYZ()).ToList()).ToList())
                {
                    // The index advances only when a gap is long enough. If the last point lies
                    // within ScaleTolerance of the first, the first point is removed. For points
                    // A, B, C where B is near A, B is removed and A is tested again against C.
                    for (int i = 0; i < item.Count;)
                    {
                        var next_i = i.Equals(item.Count - 1) ? 0 : i + 1;
                        if (item[i].DistanceTo(item[next_i]) < UnitConstants.ScaleTolerance)
                        {
                            item.RemoveAt(next_i);
                        }
                        else { i++; }
                    }
                    // At least three distinct points are needed before the polygon is closed with
                    // a line from the last point back to the first.
                    if (item.Count >= 3)
                    {
                        var cp = new CurveLoop();
                        for (int i = 0; i < item.Count; i++)
                        {
                            var next_i = i.Equals(item.Count - 1) ? 0 : i + 1;
                            var line = Line.CreateBound(item[i], item[next_i]);
                            cp.Append(line);
                        }
                        if (!cp.IsOpen()) { final.Add(cp); }
                    }
                }
            }
        }
        catch (Exception)
        {
            throw;
        }
        return final;
    }

    /// <summary>
    /// Walks the tree depth-first, parents before children, and appends each non-empty polygon to
    /// the shared list passed by ref.
    /// </summary>
    static void GetPolyTreeChildren(PolyPathD polyPath, ref List<List<PointD>> list_list_pts)
    {
        //Path property contain POINTS
        if (polyPath.Polygon.Any()) { list_list_pts.Add(polyPath.Polygon); }//add to list

        if (polyPath.Count > 0)
        {
            foreach (PolyPathD child in polyPath)
            {
                GetPolyTreeChildren(child, ref list_list_pts);
            }
        }
    }
}
