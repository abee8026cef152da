/*
 * Derives closed boundary loops from a floor's top faces. The wrapped solid's edges are kept only
 * where exactly one adjacent face is a top face, and each curve is oriented along that face. The
 * curves are then joined into loops by CurveLoopUtils.ToCurveLoops, and the closed ones are
 * flipped and returned. Top faces are matched through stable representations of their references,
 * which rely on the shared static document. Flat separately projects curves onto Z = 0 and
 * rebuilds them as a closed polyline.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FilledRegionMy.Entities.Geometry.CurveFunctions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FilledRegionMy.Entities
{
    public class RevitFloor : IFloor
    {
        /// <summary>
        /// Static: every instance shares it, and it holds the document of the floor constructed
        /// last.
        /// </summary>
        static Autodesk.Revit.DB.Document doc;
        private readonly Floor _floor;
        private readonly Solid _floorSolid;

        public RevitFloor(Floor floor, Solid solid)
        {
            doc = floor.Document;
            _floor = floor;
            _floorSolid = solid;
        }

        public Boundaries FindBoundaries()
        {
            return new Boundaries(FindCurveLoops());
        }

        IEnumerable<CurveLoop> FindCurveLoops()
        {

            var topFaces = HostObjectUtils.GetTopFaces(_floor).Select(reference => GetFaceFromReference(reference)).ToList();

            var a1 = topFaces.SelectMany(face => face.EdgeLoops.Cast<EdgeArray>().SelectMany(edgeArray => edgeArray.Cast<Edge>())).ToList();

            var curves = CurveLoopsForCreaetFloorNoLinesRepeats().ToList();

            var bad = CurveLoopUtils.ToCurveLoops(curves).Where(loop => !loop.IsOpen()).ToList();

            // Flip reverses each loop in place, so the returned loops are the same objects built
            // above, now running the opposite way.
            var curves2 = bad.Select(loop => { loop.Flip(); return loop; }).ToList();

            IEnumerable<CurveLoop> curves1 = curves2;

            return curves1;
        }

        IEnumerable<Curve> CurveLoopsForCreaetFloorNoLinesRepeats()
        {
            // Keys are the stable representations of the top faces' references, so a face counts as
            // a top face only when it is one of them.
            HashSet<string> Faces = new HashSet<string>(HostObjectUtils.GetTopFaces(_floor).Select(path => path.ConvertToStableRepresentation(doc)));
            var curves = _floorSolid.Edges.Cast<Edge>().ToList().Select(edge => GetCurveFromEdge(edge, Faces)).Where(curve => curve != null).ToList();
            return curves;
        }

        Curve GetCurveFromEdge(Edge TempEdge, HashSet<string> Faces)
        {

            // An edge has faces at index 0 and 1. An edge with exactly one top face lies on a top
            // face's rim; an edge between two top faces, or one touching none, yields null.
            var faces = Enumerable.Range(0, 2)
    .Select(index => TempEdge.GetFace(index))
    .Where(face => face != null)
    .Where(face => IsTopFace(face)).ToList();

            if (faces.Count != 1) return null;

            // Orienting the curve along that top face's loop keeps the directions of neighbouring
            // edges consistent.
            var curveOne = TempEdge.AsCurveFollowingFace(faces.First());

            return curveOne;

            bool IsTopFace(Face face)
            {          
                return Faces.Contains(face.Reference.ConvertToStableRepresentation(doc));
            }
        }



        Face GetFaceFromReference(Reference r)
        {
            var reference = _floor.GetGeometryObjectFromReference(r);
            var face = reference as Face;
            return face;
        }


        public static IList<Curve> Flat(Document doc, IEnumerable<Curve> sourceCurves)
        {
            var points = new List<XYZ>();
            var xLoops = sourceCurves.Select(curve => curve.Tessellate().ToList()).ToList();
            xLoops.ForEach(xLoop => points.AddRange(xLoop));
            points = points.Select(point => new XYZ(point.X, point.Y, 0)).ToList();
            CurveSampling.RemoveShortSegments(points, doc);
            var retval = new List<Curve>();
            for (int i = 0; i < points.Count; i++)
            {
            // The last point wraps to index 0 and closes the polyline: with 3 points the lines are
            // 0-1, 1-2 and 2-0.
            var m = i.Equals(points.Count - 1) ? 0 : i+1;
                // Line.CreateBound throws when two points are too close; that segment is skipped
                // and the rest are kept.
                try
                {
                    var line = Line.CreateBound(points[i], points[m]);
                    retval.Add(line);
                }
                catch { }
            }
            return retval;
        }
    }
}
