/*
 * Static Revit geometry helpers that work out height limits, face elevations and ray hits on
 * faces. They also sort a solid's faces against a plan curve by flattening the curve to each
 * face's elevation, and order edge points along that curve. Other helpers rebuild curve loops as
 * sections on planes normal to the curve. Most classifying methods first narrow faces with
 * GetFacesConcurrently, then call GetFaceElevation per face. Faces from different lists are
 * matched by GetHashCode, not by reference. GetOrderedIntersectionPoints runs the same steps as
 * GetFaceIntersectionPoints in parallel and restores order by index.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.IFC;
using WalEditorAdvanced;

static class RevitGeometry
{
    /// <summary>
    /// Gathers every edge loop of every face of the solids and samples it with GetExactPoints(9).
    /// It returns one foot past the extreme Z: the minimum minus 1 when belowOrAbove is false, the
    /// maximum plus 1 when true. For sampled Z from 0 to 10 that gives -1 or 11. With no faces, Min
    /// or Max throws on the empty sequence.
    /// </summary>
    public static double GetFacesHeightLimit(List<Solid> solids, bool belowOrAbove)
    {
        var faces = solids.SelectMany(s => s.Faces.Cast<Face>()).ToList();
        var curveLoops = faces.SelectMany(f => f.GetEdgesAsCurveLoops()).ToList();
        const int p = 9;
        List<XYZ> sample;
        sample = curveLoops.SelectMany(j => j.GetExactPoints(p)).ToList();
        double num;
        if (!belowOrAbove)
            num = sample.Min(x => x.Z) - 1;
        else
            num = sample.Max(x => x.Z) + 1;
        return num;
    }

    /// <summary>
    /// Same rule as the solid overload but for given faces; SplitFacesByEdgeDirection calls it with
    /// true to get a height above a face.
    /// </summary>
    public static double GetFacesHeightLimit(List<Face> faces, bool belowOrAbove)
    {
        var curveLoops = faces.SelectMany(f => f.GetEdgesAsCurveLoops()).ToList();
        const int p = 9;
        List<XYZ> sample;
        sample = curveLoops.SelectMany(j => j.GetExactPoints(p)).ToList();
        double num;
        if (!belowOrAbove)
            num = sample.Min(x => x.Z) - 1;
        else
            num = sample.Max(x => x.Z) + 1;
        return num;
    }

    /// <summary>
    /// Analyzes the solid against a horizontal plane at baseLineElevation, extruding along -Z. Any
    /// exception from the analyzer yields null, so callers must check for null.
    /// </summary>
    public static Face GetExtrusionBaseFace(Solid solid, double baseLineElevation)
    {
        try
        {
            Plane pl = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, XYZ.BasisZ * baseLineElevation);
            ExtrusionAnalyzer ea = ExtrusionAnalyzer.Create(solid, pl, XYZ.BasisZ.Negate());
            Face extrusionBase = ea.GetExtrusionBase();
            return extrusionBase;
        }
        catch
        {
            return null;
        }
    }

    public static List<XYZ> GetSolidVertices(List<Solid> solids)
    {
        var faces = solids.SelectMany(s => s.Faces.Cast<Face>()).ToList();
        var curveLoops = faces.SelectMany(f => f.GetEdgesAsCurveLoops()).ToList();
        // Samples every face edge loop with GetExactPoints(9) and passes the points to
        // MergeNearbyPoints(9) before returning them.
        List<XYZ> sample = curveLoops.SelectMany(j => j.GetExactPoints(9)).MergeNearbyPoints(9);
        return sample;
    }

    /// <summary>
    /// Takes the middle of the face's UV bounding box and evaluates it on the face's surface; for a
    /// trimmed face this point can lie outside the face's boundary.
    /// </summary>
    public static XYZ GetFaceCenterPoint(Face face)
    {
        var bbox = face.GetBoundingBox();
        UV centerUV = (bbox.Min + bbox.Max) / 2;
        var point = face.Evaluate(centerUV);
        return point;
    }

    /// <summary>
    /// Keeps straight edges that pass IsVerticalDirection and share both the direction and the plan
    /// position of the longest one. It then returns the mid-height of their sampled points: edges
    /// spanning Z 2 to Z 8 give 5.
    /// </summary>
    public static double GetFaceElevation(Face face)
    {
        double elevation = 0;
        try
        {
            var edges = face.EdgeLoops.Cast<EdgeArray>().SelectMany(s => s.Cast<Edge>()).Select(s => s.AsCurveFollowingFace(face))
                .Where(s => s.GetType() == typeof(Line)).Cast<Line>().Where(s => s.Direction.IsVerticalDirection()).ToList();
            var orderedEdges = edges.OrderBy(s => s.Length).ToList();
            // With no qualifying edge, Last throws here and the catch falls back to the Z of the
            // face's UV centre point.
            var longestEdge = orderedEdges.Last();
            edges = edges.Where(s => s.Direction.IsAlmostEqualTo(longestEdge.Direction)).ToList();
            edges = edges.Where(s => s.Origin.WithZ(0).IsAlmostEqualTo(longestEdge.Origin.WithZ(0))).ToList();
            var outerPoints = edges.SelectMany(s => s.GetSamplePoints(0, 1, 0, 2)).OrderBy(s => s.Z).ToList();
            elevation = (outerPoints.Last().Z + outerPoints.First().Z) / 2;
        }
        catch (Exception)
        {
            elevation = GetFaceCenterPoint(face).Z;
        }

        return elevation;
    }

    public static List<Face> GetFacesConcurrently(IList<Face> faces)
    {
        ConcurrentBag<Face> concurrentBag = new ConcurrentBag<Face>();
        // A face is kept if any edge loop holds a straight Line passing IsVerticalDirection.
        // ConcurrentBag does not preserve input order, so the result order can vary between runs.
        Parallel.ForEach(faces, delegate(Face k)
        {
            if (k.GetEdgesAsCurveLoops().SelectMany(j => j).Where(c => c.GetType() == typeof(Line)).Cast<Line>()
                .Where(m => m.Direction.IsVerticalDirection()).Any())
            {
                concurrentBag.Add(k);
            }
        });
        var result = concurrentBag.ToList();
        return result;
    }

    /// <summary>
    /// The flag is passed as ComputeDerivatives' normalized argument: true means p lies in 0..1,
    /// false means p is the curve's raw parameter. BasisX is the first derivative, normalized here
    /// to a unit tangent.
    /// </summary>
    public static XYZ GetCurveTangentAt(double p, Curve curve, bool isProjectUp)
    {
        var derivations = curve.ComputeDerivatives(p, isProjectUp);
        var xyzEnd = derivations.BasisX.Normalize();
        return xyzEnd;
    }

    public static XYZ GetCurveTangentAtPoint(XYZ p, Curve curve, bool isProjectUp)
    {
        // Project returns the curve's own parameter at the closest point; it goes to
        // ComputeDerivatives with the caller's flag.
        var projectParameterResult = curve.Project(p);
        var derivations = curve.ComputeDerivatives(projectParameterResult.Parameter, isProjectUp);
        var xyzEnd = derivations.BasisX.Normalize();
        return xyzEnd;
    }

    /// <summary>
    /// ep is the direction, not an end point, of an unbound line through sp. Only faces whose
    /// Intersect reports Overlap contribute; each hit point is paired with its face, so one face
    /// can appear several times.
    /// </summary>
    public static List<(XYZ pt, Face face)> IntersectFaces(List<Solid> solids, XYZ sp, XYZ ep)
    {
        var faces = solids.SelectMany(j => j.Faces.Cast<Face>()).ToList();
        List<(XYZ pt, Face face)> intersectionResults = new List<(XYZ, Face)>();
        Curve curve = Line.CreateUnbound(sp, ep);
        for (int i = 0; i < faces.Count; i++)
        {
            if (faces[i].Intersect(curve, out var results) == SetComparisonResult.Overlap)
            {
                intersectionResults.AddRange(results.Cast<IntersectionResult>().Select(r => (r.XYZPoint, faces[i])).ToList());
            }
        }

        return intersectionResults;
    }

    /// <summary>
    /// Same as the solid overload, but tests the given faces directly.
    /// </summary>
    public static List<(XYZ pt, Face face)> IntersectFaces(List<Face> faces, XYZ sp, XYZ ep)
    {
        var intersectionResults = new List<(XYZ pt, Face face)>();
        var curve = Line.CreateUnbound(sp, ep);
        for (var i = 0; i < faces.Count; i++)
        {
            if (faces[i].Intersect(curve, out var results) == SetComparisonResult.Overlap)
            {
                intersectionResults.AddRange(results.Cast<IntersectionResult>()
                    .Select(r => (r.XYZPoint, faces[i])).ToList());
            }
        }

        return intersectionResults;
    }

    /// <summary>
    /// Candidates are faces with an IsVerticalDirection line edge. A candidate counts as parallel
    /// when the curve, cloned and flattened to that face's elevation, overlaps it. With false the
    /// candidates that do not overlap are returned; with true, every solid face except those.
    /// Example: 6 faces, 4 candidates, 1 overlapping gives 3 faces either way.
    /// </summary>
    public static List<Face> FilterFacesAlongCurve(Curve curve, List<Solid> solids, bool belowOrAbove)
    {
        var sfaces = solids.SelectMany(s => s.Faces.Cast<Face>()).ToList();
        var faces = GetFacesConcurrently(sfaces);
        List<Face> parallel = new List<Face>();
        foreach (var face in faces)
        {
            var elevation = GetFaceElevation(face);
            // Cloning keeps the caller's curve unchanged, since a fresh copy is flattened for each
            // face.
            var c = curve.Clone().FlattenToElevation(elevation);
            if (face.Intersect(c, out _) == SetComparisonResult.Overlap)
            {
                parallel.Add(face);
            }
        }

        var perpendic = faces.Except(parallel).ToList();
        if (belowOrAbove)
            perpendic = sfaces.Except(perpendic).ToList();
        return perpendic;
    }

    /// <summary>
    /// Same selection as the solid overload, but with true the complement is taken from wfaces.
    /// </summary>
    public static List<Face> FilterFacesAlongCurve(Curve curve, List<Face> wfaces, bool belowOrAbove)
    {
        var faces = GetFacesConcurrently(wfaces);
        List<Face> parallel = new List<Face>();
        foreach (var face in faces)
        {
            var elevation = GetFaceElevation(face);
            var c = curve.Clone().FlattenToElevation(elevation);
            if (face.Intersect(c, out _) == SetComparisonResult.Overlap)
            {
                parallel.Add(face);
            }
        }

        var perpendic = faces.Except(parallel).ToList();
        if (belowOrAbove)
            perpendic = wfaces.Except(perpendic).ToList();
        return perpendic;
    }

    /// <summary>
    /// Sorts top faces into below and above sets. A face sharing an edge with a bottom face goes by
    /// its normal at that edge's midpoint. Otherwise a downward ray test over all top faces
    /// decides.
    /// </summary>
    public static (List<Face> below, List<Face> above)
        SplitFacesByEdgeDirection(List<Face> topFaces, List<Face> bottomFaces)
    {
        List<Face> bh = new List<Face>();
        List<Face> ah = new List<Face>();
        foreach (var tf in topFaces)
        {
            List<Edge> edges = new List<Edge>();
            foreach (EdgeArray edgeArray in tf.EdgeLoops)
            {
                foreach (Edge edge in edgeArray)
                {
                    edges.Add(edge);
                }
            }

            Edge vedge = null;
            foreach (Edge edge in edges)
            {
                // Edge.GetFace(0) and GetFace(1) are the two faces meeting at the edge; removing
                // the current face by hash code leaves its neighbour.
                var faces = Enumerable.Range(0, 2).Select(j => edge.GetFace(j)).ToList();
                faces = faces.Where(s => s.GetHashCode() != tf.GetHashCode()).ToList();
                if (!faces.AnyAndNotNull())
                    continue;
                faces = faces.Where(s => bottomFaces.Any(g => g.GetHashCode() == s.GetHashCode())).ToList();
                if (faces.AnyAndNotNull())
                {
                    vedge = edge;
                    break;
                }
            }

            // Only the first edge found adjacent to a bottom face is used; a downward normal there
            // (Z < 0) marks the face as below.
            if (vedge != null)
            {
                var cen = vedge.AsCurve().Evaluate(0.5, true);
                var rp = tf.Project(cen);
                var normal = tf.ComputeNormal(rp.UVPoint);
                var isDown = normal.Z < 0;
                if (isDown)
                {
                    bh.Add(tf);
                }
                else
                {
                    ah.Add(tf);
                }
            }
            else
            {
                // For each edge, a vertical line is cast from one foot above this face through the
                // edge midpoint in plan, against every top face. Hits are de-duplicated by exact Z
                // and sorted. The lowest hit's face goes to below and the highest to above. The
                // loop stops at the first edge with two or more distinct hits; with none, the face
                // is placed nowhere.
                foreach (var edge in edges)
                {
                    double mh = GetFacesHeightLimit(new List<Face> { tf }, true);
                    XYZ pt = edge.AsCurve().Evaluate(0.5, true).WithZ(mh);
                    var ipus = IntersectFaces(topFaces, pt, XYZ.BasisZ.Negate());
                    if (!ipus.AnyAndNotNull())
                        continue;
                    ipus = ipus.GroupBy(s => s.pt.Z).Select(s => s.First()).OrderBy(s => s.pt.Z).ToList();
                    if (ipus.Count > 1)
                    {
                        bh.Add(ipus.First().face);
                        ah.Add(ipus.Last().face);
                        break;
                    }
                }
            }
        }

        // A face can be added while handling several top faces, so both lists are de-duplicated by
        // hash code.
        bh = bh.GroupBy(n => n.GetHashCode()).Select(s => s.First()).ToList();
        ah = ah.GroupBy(n => n.GetHashCode()).Select(s => s.First()).ToList();
        return (bh, ah);
    }

    /// <summary>
    /// Takes each face's first edge shared with a face in facesAbove and records where its
    /// midpoint, dropped to Z 0, projects on the curve. Faces without such an edge are skipped, and
    /// the rest are sorted by that parameter.
    /// </summary>
    public static List<XYZ> GetFaceIntersectionPoints(List<Face> faces, List<Face> facesAbove, Curve curve)
    {
        List<(Face face, List<Edge> edges)> faceEdges = new List<(Face, List<Edge>)>();
        foreach (var face in faces)
        {
            List<Edge> edges = new List<Edge>();
            foreach (EdgeArray edgeArray in face.EdgeLoops)
            {
                edges.AddRange(edgeArray.Cast<Edge>().ToList());
            }
            faceEdges.Add((face, edges));
        }

        List<(double para, Face face, List<Edge> edges)> m = new List<(double, Face, List<Edge>)>();
        foreach (var fe in faceEdges)
        {
            foreach (var ea in fe.edges)
            {
                var facesx = Enumerable.Range(0, 2).Select(j => ea.GetFace(j)).ToList();
                facesx = facesx.Where(s => s.GetHashCode() != fe.face.GetHashCode()).ToList();
                if (!facesx.AnyAndNotNull())
                    continue;
                facesx = facesx.Where(s => facesAbove.Any(g => g.GetHashCode() == s.GetHashCode())).ToList();
                if (facesx.AnyAndNotNull())
                {
                    var pv = ea.AsCurve().Evaluate(0.5, true);
                    var para = curve.Project(pv.WithZ(0)).Parameter;
                    m.Add((para, fe.face, fe.edges));
                    break;
                }
            }
        }

        m = m.OrderBy(s => s.para).ToList();
        List<XYZ> points = new List<XYZ>();

        // For each sorted face, edges with a neighbour face not in facesAbove give a point. That
        // point is the curve's closest point in plan, keeping the edge midpoint's Z. A midpoint at
        // (3,1,4) whose plan projection hits (3,0,0) yields (3,0,4).
        for (int j = 0; j < m.Count; j++)
        {
            var pts = new List<XYZ>();
            foreach (var edge in m[j].edges)
            {
                var faces3 = Enumerable.Range(0, 2).Select(f => edge.GetFace(f)).ToList();
                faces3 = faces3.Where(s => s.GetHashCode() != m[j].face.GetHashCode()).ToList();
                if (!faces3.AnyAndNotNull())
                    continue;
                faces3 = faces3.Where(s => facesAbove.Any(g => g.GetHashCode() == s.GetHashCode())).ToList();
                if (faces3.AnyAndNotNull())
                    continue;
                var pv = edge.AsCurve().Evaluate(0.5, true);
                var intr = curve.Project(pv.WithZ(0));
                pv = intr.XYZPoint.WithZ(pv.Z);
                pts.Add(pv);
            }

            pts = pts.OrderBy(s => curve.Project(s.WithZ(0)).Parameter).ToList();
            points.AddRange(pts);
        }

        // CurveUtils.CleanPoints runs over the concatenated points with tolerance
        // 0.0032808398950131233.
        points = CurveUtils.CleanPoints(points, 0.0032808398950131233);

        return points;
    }

    /// <summary>
    /// Drops interior points whose incoming and outgoing segments differ by at most 5 degrees in
    /// their angle to +Z; the end points always stay. Points (0,0,0), (0,0,1), (0,0,2) both measure
    /// 0 degrees, so the middle one goes. Fewer than three points return unchanged.
    /// </summary>
    public static List<XYZ> GetSolidVertices(List<XYZ> points)
    {
        if (points.Count > 2)
        {
            List<XYZ> collinear = new List<XYZ>();
            for (int i = 1; i < points.Count - 1; i++)
            {
                double angleBefore = 180 / Math.PI * points[i].Subtract(points[i - 1]).Normalize().AngleTo(XYZ.BasisZ);
                double angleAfter = 180 / Math.PI * points[i + 1].Subtract(points[i]).Normalize().AngleTo(XYZ.BasisZ);
                double difference = Math.Abs(angleBefore - angleAfter);
                if (difference <= 5)
                {
                    collinear.Add(points[i]);
                }
            }

            // Except works by equality, so any other copy of a removed point is removed too.
            points = points.Except(collinear).ToList();
        }

        return points;
    }

    /// <summary>
    /// Gets one curve per wall, from the location curve or from
    /// ExporterIFCUtils.GetWallTrimmedCurve. The curves are cloned, ordered by
    /// CurveUtils.OrderCurves and flattened to ground. Each ordered curve is then paired with the
    /// first wall whose own flattened curve has a matching normalized midpoint. Midpoints match
    /// whichever way a curve runs; curves with no match are left out.
    /// </summary>
    public static List<(Wall wall, Curve curve)> GetFacesHeightLimit(List<Wall> walls, bool useLocationCurve)
    {
        List<Curve> curves = new List<Curve>();
        if (useLocationCurve)
            curves = walls.Select(s => ((LocationCurve)s.Location).Curve).ToList();
        else
            curves = walls.Select(s => ExporterIFCUtils.GetWallTrimmedCurve(s)).ToList();
        curves = curves.Select(s => s.Clone()).ToList();
        List<Curve> ordered = CurveUtils.OrderCurves(curves).Select(s => s.FlattenToGround()).ToList();
        List<(Wall wall, Curve curve)> result = new List<(Wall, Curve)>();
        foreach (var orderedCurve in ordered)
        {
            foreach (var wall in walls)
            {
                Curve wallCurve = null;
                if (useLocationCurve)
                    wallCurve = (wall.Location as LocationCurve).Curve.Clone().FlattenToGround();
                else
                    wallCurve = ExporterIFCUtils.GetWallTrimmedCurve(wall).Clone().FlattenToGround();
                if (orderedCurve.Evaluate(0.5, true).IsAlmostEqualTo(wallCurve.Evaluate(0.5, true)))
                {
                    result.Add((wall, orderedCurve));
                    break;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Parallel form of GetFaceIntersectionPoints. Face edges and anchor parameters are gathered in
    /// bags and then sorted by parameter. Each face's points are tagged with its index so the
    /// concatenation follows the sorted order.
    /// </summary>
    public static List<XYZ> GetOrderedIntersectionPoints(List<Face> faces, List<Face> facesAbove, Curve curve)
    {
        ConcurrentBag<(Face face, List<Edge> edges)> concurrentBag = new ConcurrentBag<(Face, List<Edge>)>();

        Parallel.ForEach(faces, delegate(Face face)
        {
            List<Edge> edges = new List<Edge>();
            foreach (EdgeArray edgeArray in face.EdgeLoops)
            {
                edges.AddRange(edgeArray.Cast<Edge>().ToList());
            }
            concurrentBag.Add((face, edges));
        });

        ConcurrentBag<(double para, Face face, List<Edge> edges)> concurrentBags =
            new ConcurrentBag<(double para, Face face, List<Edge> edges)>();
        Parallel.ForEach(concurrentBag, delegate((Face, List<Edge>) fe)
        {
            foreach (var ea in fe.Item2)
            {
                var facesx = Enumerable.Range(0, 2).Select(j => ea.GetFace(j)).ToList();
                facesx = facesx.Where(s => s.GetHashCode() != fe.Item1.GetHashCode()).ToList();
                if (!facesx.AnyAndNotNull())
                    continue;
                facesx = facesx.Where(s => facesAbove.Any(g => g.GetHashCode() == s.GetHashCode())).ToList();
                if (facesx.AnyAndNotNull())
                {
                    var pv = ea.AsCurve().Evaluate(0.5, true);
                    pv = pv.WithZ(0);
                    var para = curve.Project(pv).Parameter;
                    concurrentBags.Add((para, fe.Item1, fe.Item2));
                    break;
                }
            }
        });

        // Sorting restores order lost in the bag; faces with equal parameters may still come out
        // in any order.
        List<(double para, Face face, List<Edge> edges)> m = concurrentBags.OrderBy(s => s.para).ToList();
        ConcurrentBag<(int index, List<XYZ> xyz)> concurrentBagr = new ConcurrentBag<(int index, List<XYZ> xyz)>();
        Parallel.For(0, m.Count, delegate(int j)
        {
            var pts = new List<XYZ>();
            foreach (var edge in m[j].edges)
            {
                var faces3 = Enumerable.Range(0, 2).Select(f => edge.GetFace(f)).ToList();
                faces3 = faces3.Where(s => s.GetHashCode() != m[j].face.GetHashCode()).ToList();
                if (!faces3.AnyAndNotNull())
                    continue;
                faces3 = faces3.Where(s => facesAbove.Any(g => g.GetHashCode() == s.GetHashCode())).ToList();
                if (faces3.AnyAndNotNull())
                    continue;
                var pv = edge.AsCurve().Evaluate(0.5, true);
                var intr = curve.Project(pv.WithZ(0));
                pv = intr.XYZPoint.WithZ(pv.Z);
                pts.Add(pv);
            }

            pts = pts.OrderBy(s => curve.Project(s.WithZ(0)).Parameter).ToList();
            concurrentBagr.Add((j, pts));
        });

        List<(int index, List<XYZ> xyz)> points = concurrentBagr.OrderBy(s => s.index).ToList();

        List<XYZ> spoints = points.SelectMany(s => s.xyz).ToList();
        spoints = CurveUtils.CleanPoints(spoints, 0.0032808398950131233);

        return spoints;
    }

    /// <summary>
    /// Candidates come from GetFacesConcurrently. The first list holds candidates the flattened
    /// curve does not overlap at their elevation. The second holds faces that were never
    /// candidates; overlapping candidates appear in neither list.
    /// </summary>
    public static (List<Face> belows, List<Face> aboves) SplitSolidFacesByCurve(Curve curve, List<Solid> solids)
    {
        var sfaces = solids.SelectMany(s => s.Faces.Cast<Face>()).ToList();
        var faces = GetFacesConcurrently(sfaces);
        ConcurrentBag<Face> concurrentBag = new ConcurrentBag<Face>();
        Parallel.ForEach(faces, delegate(Face face)
        {
            double elevation = GetFaceElevation(face);
            Curve curve2 = curve.Clone().FlattenToElevation(elevation);
            SetComparisonResult setComparisonResult = face.Intersect(curve2, out var _);
            if (setComparisonResult.Equals(SetComparisonResult.Overlap))
            {
                concurrentBag.Add(face);
            }
        });
        var perpendic = faces.Except(concurrentBag).ToList();
        List<Face> others = sfaces.Except(perpendic).ToList();
        others = others.Except(faces).ToList();
        (List<Face> belows, List<Face> aboves) faces3 = (perpendic, others);
        return faces3;
    }

    /// <summary>
    /// Measures the Z range of the loop's start points, with 0.0032808398950131233 as the floor.
    /// Start points from Z 0 to 3 give 3, and a flat loop gives the floor.
    /// </summary>
    public static double GetCurveLoopWidth(CurveLoop curveLoop)
    {
        var pts = curveLoop.Select(s => s.GetEndPoint(0)).OrderBy(s => s.Z).ToList();
        var gap = Math.Abs(pts.Max(s => s.Z) - pts.Min(s => s.Z));
        var num = gap < 0.0032808398950131233 ? 0.0032808398950131233 : gap;
        return num;
    }

    /// <summary>
    /// For each loop, finds a plan reference point and projects it onto the curve. It then flattens
    /// the loop's start points onto the plane normal to the curve's tangent there. It returns the
    /// cleaned, rebuilt line loop with that curve parameter.
    /// </summary>
    public static List<(double elevat, CurveLoop loop)> GetCurveLoopsWithOffset(List<CurveLoop> loops, Curve curve)
    {
        List<(double elevat, CurveLoop loop)> meds = new List<(double elevat, CurveLoop loop)>();
        foreach (var cl in loops)
        {
            IntersectionResult ir = null;
            var f = cl.First().GetEndPoint(0).WithZ(0);
            try
            {
                // Uses the midpoint of the first bounding line when there is one. If
                // GetBoundingLines returns an empty list, First throws and the loop's first start
                // point at Z 0 is kept.
                f = cl.GetBoundingLines().First().Evaluate(0.5, true).WithZ(0);
            }
            catch { }

            ir = curve.Project(f);
            var v = GetCurveTangentAt(ir.Parameter, curve, false);
            var p = Plane.CreateByNormalAndOrigin(v, ir.XYZPoint);
            var pts = cl.Select(s => s.GetEndPoint(0)).Select(s => ProjectPointOntoPlane(p, s)).ToList();
            // Removes the next point, wrapping the last one onto the first, while it lies within
            // 0.0026. The index does not advance after a removal, so the next survivor is compared
            // too. If B is 0.001 from A in A, B, C, B goes and A is compared with C.
            for (int i = 0; i < pts.Count;)
            {
                var ni = i.Equals(pts.Count - 1) ? 0 : i + 1;
                var dis = pts[i].DistanceTo(pts[ni]);
                if (dis >= 0.0026)
                    i++;
                else
                    pts.RemoveAt(ni);
            }

            CurveLoop curveLoop = new CurveLoop();
            try
            {
                // Joins the points in a closed ring of lines; a CreateBound or Append failure
                // drops the whole loop through the empty catch.
                for (var i = 0; i < pts.Count; i++)
                {
                    var ni = i.Equals(pts.Count - 1) ? 0 : i + 1;
                    Curve curve2 = Line.CreateBound(pts[i], pts[ni]);
                    curveLoop.Append(curve2);
                }

                // Keeps only closed loops with at least three curves.
                var colse = curveLoop.IsOpen();
                if (!colse && curveLoop.Count() > 2)
                    meds.Add((ir.Parameter, curveLoop));
            }
            catch { }

        }

        return meds;
    }

    /// <summary>
    /// Takes the lines kept by FilterCurves(curveLoop, false) and splits them into IsHorDown and
    /// IsHorUp groups; without both groups it returns an empty list. It builds one line from the
    /// lowest down-group end point to the lowest up-group end point. The other line runs from the
    /// highest up-group end point to the highest down-group end point.
    /// </summary>
    public static List<Line> GetBoundingLines(this CurveLoop curveLoop)
    {
        var horCurves = FilterCurves(curveLoop, false).Select(s => (Line)s).ToList();
        if (!horCurves.AnyAndNotNull())
            return new List<Line>();
        var downHCurves = horCurves.Where(s => s.Direction.IsHorDown()).ToList();
        var upHCurves = horCurves.Where(s => s.Direction.IsHorUp()).ToList();
        if (!downHCurves.AnyAndNotNull() || !upHCurves.AnyAndNotNull())
            return new List<Line>();
        var sp = downHCurves.First().GetEndPoint(0);
        foreach (var line in downHCurves)
        {
            for (int i = 0; i < 2; i++)
            {
                var ip = line.GetEndPoint(i);
                // Uses >= so that, on equal Z, the end point found later wins.
                if (ip.Z >= sp.Z)
                    sp = ip;
            }
        }

        var up = ((Line)upHCurves.First()).GetEndPoint(0);
        foreach (var line in upHCurves)
        {
            for (int i = 0; i < 2; i++)
            {
                var ip = line.GetEndPoint(i);
                if (ip.Z >= up.Z)
                    up = ip;
            }
        }

        var op = ((Line)downHCurves.First()).GetEndPoint(0);
        foreach (var line in downHCurves)
        {
            for (int i = 0; i < 2; i++)
            {
                var ip = line.GetEndPoint(i);
                if (ip.Z < op.Z)
                    op = ip;
            }
        }

        var down = ((Line)upHCurves.First()).GetEndPoint(0);
        foreach (var line in upHCurves)
        {
            for (int i = 0; i < 2; i++)
            {
                var ip = line.GetEndPoint(i);
                if (ip.Z < down.Z)
                    down = ip;
            }
        }

        List<Line> returns;
        // CreateBound throws for end points too close together, in which case an empty list is
        // returned.
        try
        {
            Line line = Line.CreateBound(op, down);
            Curve curvep = Line.CreateBound(sp, up).CreateReversed();
            Line line2 = curvep as Line;
            returns = new List<Line> { line, line2 };
        }
        catch
        {
            returns = new List<Line>();
        }

        return returns;
    }

    /// <summary>
    /// With false, returns the straight lines that pass IsVerticalDirection. With true, returns
    /// every other curve of the loop, including non-Line curves.
    /// </summary>
    public static List<Curve> FilterCurves(this CurveLoop curveLoop, bool onlyDownSide)
    {
        var curves = curveLoop.ToList();
        var horCurves = curves.Where(s => s.GetType() == typeof(Line)).Cast<Line>()
            .Where(s => s.Direction.IsVerticalDirection()).Cast<Curve>().ToList();
        List<Curve> sCurves;
        if (onlyDownSide)
        {
            var upHCurves = curves.Except(horCurves).ToList();
            sCurves = upHCurves;
        }
        else
        {
            sCurves = horCurves;
        }

        return sCurves;
    }

    /// <summary>
    /// Moves the point back along the plane normal by its signed distance; with origin (0,0,0),
    /// normal +Z and point (1,2,5), d is 5 and the result is (1,2,0).
    /// </summary>
    public static XYZ ProjectPointOntoPlane(this Plane pl, XYZ pt)
    {
        double d = GetSignedDistanceToPlane(pl, pt);
        XYZ n = pt - d * pl.Normal;
        return n;
    }

    /// <summary>
    /// Dot product of the plane's unit normal with the offset from its origin: positive on the side
    /// the normal points to, negative on the other.
    /// </summary>
    public static double GetSignedDistanceToPlane(Plane pl, XYZ pt)
    {
        XYZ v = pt - pl.Origin;
        var d = pl.Normal.DotProduct(v);
        return d;
    }
}
