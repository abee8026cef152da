/*
 * Derives geometry from a host element for drawing filled regions: elevation bounds from its
 * bounding box, its non-solid geometry objects, and boundary loops. Boundary extraction takes the
 * edges of the element's first solid that border exactly one top face, chains them end to end into
 * loops, then tessellates, rounds and thins each loop's points. Each loop is rebuilt as a closed
 * chain of straight lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

sealed class LoopGeometryBuilder : IElementMeasurer
{
    public List<GeometryObject> GetGeometry(Element e)
    {
        // Solids are dropped, so only curves, instances and other non-solid objects remain; hidden
        // objects are kept too.
        var geo = e.get_Geometry(new Options { ComputeReferences = true, IncludeNonVisibleObjects = true });
        return geo.Where(x => !(x is Solid))
           .ToList();
    }

    public double Measure(Element arl)
    {
        // Model bounding box top plus one foot of margin in Revit internal units; for example, a
        // top at Z 10 gives 11.
        var max = arl.get_BoundingBox(null).Max;
        return max.Z + 1;
    }

    public double GetBottomElevation(Element arl)
    {
        var min = arl.get_BoundingBox(null).Min;
        // Mirrors Measure below the element; for example, a bottom at Z 0 gives -1.
        return min.Z - 1;
    }

    public List<CurveLoop> GetBoundary(Element arl)
    {
        return GetCurveLoops(arl).ToList();
    }

    public void CreateEmptyCurveLoops(Element arl, out List<CurveLoop> outList)
    {
        outList = new List<CurveLoop>();
    }


    private IEnumerable<Curve> GetOldCurves(Element arl)
    {
        // Top faces are recorded by their geometry object Id as text, so a face met through a
        // separate geometry extraction can still be matched.
        var topFaceNames = new HashSet<string>
            (HostObjectUtils.GetTopFaces((HostObject) arl)
                .Select(x => arl.GetGeometryObjectFromReference(x).Id.ToString()));

        var solids = GetSolids(arl).ToList();
        // Only the first solid's edges are used; an element without any solid makes First throw.
        var curves = solids.First()
            .Edges
            .Cast<Edge>()
            .ToList()
            .Select(x => GetCurveFromOldRefs(arl, x, topFaceNames))
            .Where(x => x != null)
            .ToList();

        return curves;
    }

    public IEnumerable<Solid> GetSolids(Element elem)
    {
        return GetSolidsWithOptions(elem, new Options {ComputeReferences = true});
    }

    public IEnumerable<Solid> GetSolidsWithOptions(Element elem, Options opt)
    {
        return GetSolids(elem.get_Geometry(opt));
    }

    private static IEnumerable<Solid> GetSolids(IEnumerable<GeometryObject> geo)
    {
        foreach (var o in geo)
        {
            switch (o)
            {
                case Solid body:
                    yield return body;
                    break;
                case GeometryInstance gi:
                {
                    var geo2 = gi.GetInstanceGeometry();
                    foreach (var o1 in geo2)
                    {
                        if (o1 is Solid eb)
                            yield return eb;
                    }

                    break;
                }
            }
        }
    }

    private IEnumerable<CurveLoop> GetCurveLoops(Element arl)
    {
        var curves = GetOldCurves(arl)
            .ToList();

        // Greedy loop building: seed with the first remaining curve, grow it at either end until
        // nothing connects, emit it, and repeat until every curve is used.
        while (curves.Count > 0)
        {
            var curveLoop = new List<Curve>
            {
                curves[0]
            };
            curves.RemoveAt(0);

            while (TryToAppendOuterMost(curves, curveLoop))
            {
            }

            yield return CurveLoop.Create(CreateLinesFromCurves(arl.Document, curveLoop));
        }
    }

    /// <summary>
    /// With a tolerance of 0.001 feet, a candidate is appended when it starts where the loop ends,
    /// or prepended when it ends where the loop starts. For example, a loop ending at (1,0) takes a
    /// curve from (1,0) to (1,1).
    /// </summary>
    private static bool TryToAppendOuterMost(List<Curve> all, List<Curve> outerMost)
    {
        var first = outerMost[0];
        var last = outerMost[outerMost.Count - 1];

        foreach (var curve in all)
        {
            var e = 0.001;
            if (last.GetEndPoint(1).DistanceTo(curve.GetEndPoint(0)) < e)
            {
                outerMost.Add(curve);
                // Returning straight after the removal keeps the foreach from continuing over a
                // list it has just changed.
                all.Remove(curve);
                return true;
            }

            if (first.GetEndPoint(0).DistanceTo(curve.GetEndPoint(1)) < e)
            {
                outerMost.Insert(0, curve);
                all.Remove(curve);
                return true;
            }
        }

        return false;
    }

    private Curve GetCurveFromOldRefs(Element arl, Edge edge, HashSet<string> topFaceNames) // if wall's edge is on a top face, it becomes region's contour edge
    {
        var edgeFaces = new List<Face>() 
            { edge.GetFace(0), edge.GetFace(1) }
            .Where(x => x != null)
            .Where(x => topFaceNames.Contains(arl.GetGeometryObjectFromReference(x.Reference).Id.ToString())
                && arl.GetGeometryObjectFromReference(x.Reference) is Face)
            .ToList();
        // Edges touching no top face, or lying between two top faces inside the top surface, are
        // excluded.
        if (!edgeFaces.Count.Equals(1))
            return null;

        return edge.AsCurveFollowingFace(edgeFaces.First());
    }

    /// <summary>
    /// All tessellated points are joined into one list, rounded and thinned, then each point is
    /// linked to the next. Lines too short for Line.CreateBound, such as between duplicate points
    /// where two curves meet, throw and are skipped.
    /// </summary>
    public static IList<Curve> CreateLinesFromCurves(Document doc, IEnumerable<Curve> curves)
    {
        var points = new List<XYZ>();

        curves.Select(x => x.Tessellate()
                .ToList())
            .ToList()
            .ForEach(points.AddRange);

        points = points.Select(x => x.ToRounded())
            .ToList();

        CurveSampling.RemoveShortSegments(points, doc);

        var list = new List<Curve>();
        for (var i = 0; i < points.Count; i++)
        {
            var nextIndex = i.Equals(points.Count - 1)
                ? 0
                : i + 1;

            try
            {
                var line = Line.CreateBound(points[i], points[nextIndex]);
                list.Add(line);
            }
            catch
            {

            }
        }

        return list;
    }
}
