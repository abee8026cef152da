/*
 * Traces the outline of a floor's top surface, seen from above, as closed curve loops. It keeps
 * the edges of one solid that border exactly one of the floor's top faces, splits each into
 * straight segments flattened onto the plane z = 0, and chains the segments end to start into
 * loops, one loop per connected chain. The floor supplies the document and the top-face
 * references, and the solid supplies the edges.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace CreateFilledRegionFromSurface_2018.Entities
{
    public class RevitFloor : IFloor
    {
        private readonly Floor floor;
        private readonly Solid solid;

        public RevitFloor(Floor floor, Solid solid)
        {
            this.floor = floor;
            this.solid = solid;
        }

        public Boundaries FindBoundaries()
        {
            return new Boundaries(BuildLoops());
        }

        /// <summary>
        /// Lazily yields loops. Each round seeds a chain with the first unused segment and grows it
        /// at both ends until nothing attaches, so a top face with a hole gives two loops. Segments
        /// are never reversed, so chaining depends on the orientation set in GetFaceCurve.
        /// </summary>
        private IEnumerable<CurveLoop> BuildLoops()
        {
            var boundaryCurves = GetEdgeCurves();
            var curves = new List<Curve>(TessellateCurves(boundaryCurves));
            while (curves.Count > 0)
            {
                var curveLoop = new List<Curve> { curves[0] };
                curves.RemoveAt(0);
                while (TryAttachCurve(curves, curveLoop))
                {
                }
                yield return CurveLoop.Create(curveLoop);
            }
        }

        private static bool TryAttachCurve(List<Curve> curves, List<Curve> curveLoop)
        {
            var firstCurve = curveLoop[0];
            var lastCurve = curveLoop[curveLoop.Count - 1];
            // The tolerance 0.001 is in Revit's internal length unit (feet). Returning right after
            // each Remove is needed, because changing the list and then continuing the foreach
            // would make the enumerator throw.
            foreach (var curve in curves)
            {
                // A segment that starts where the chain ends is appended, for example a chain
                // ending at (2,0,0) takes (2,0,0)-(2,1,0); a segment that ends where the chain
                // starts is put in front.
                if (lastCurve.GetEndPoint(1).DistanceTo(curve.GetEndPoint(0)) < 0.001)
                {
                    curveLoop.Add(curve);
                    curves.Remove(curve);
                    return true;
                }
                if (firstCurve.GetEndPoint(0).DistanceTo(curve.GetEndPoint(1)) < 0.001)
                {
                    curveLoop.Insert(0, curve);
                    curves.Remove(curve);
                    return true;
                }
            }
            return false;
        }

        private static IList<Curve> TessellateCurves(IEnumerable<Curve> boundaryCurves)
        {
            return boundaryCurves.SelectMany(ToLineSegments).ToList();
        }

        /// <summary>
        /// Tessellate gives n points along the curve, which become n - 1 lines, so a straight edge
        /// gives 2 points and one line while an arc gives several. Z is set to 0 so every loop lies
        /// flat in plan.
        /// </summary>
        private static IEnumerable<Curve> ToLineSegments(Curve curve)
        {
            var points = curve.Tessellate().Select(x => new XYZ(x.X, x.Y, 0)).ToList();
            return Enumerable.Range(0, points.Count - 1)
                .Select(i => Line.CreateBound(points[i], points[i + 1]));
        }

        private IEnumerable<Curve> GetEdgeCurves()
        {
            var doc = floor.Document;
            // Top-face references are turned into stable representation strings so that the faces
            // of the solid can be matched against them by string equality in the HashSet.
            var reference = HostObjectUtils.GetTopFaces(floor);

            var topFacesReference = new HashSet<string>(
                from x in reference
                select x.ConvertToStableRepresentation(doc));

            var curvesEnumerable = from Edge e in solid.Edges
                let curve = GetFaceCurve(e, topFacesReference)
                where curve != null
                select curve;
            return curvesEnumerable;
        }

        private Curve GetFaceCurve(Edge edge, HashSet<string> topFacesReference)
        {
            var doc = floor.Document;
            // Both faces of the edge are checked. The edge is kept only if exactly one of them is
            // a top face, which keeps the boundary of the top surface and drops edges between two
            // top faces or away from the top.
            var faces = (from x in Enumerable.Range(0, 2) select edge.GetFace(x)
                into face
                where topFacesReference.Contains(face.Reference.ConvertToStableRepresentation(doc))
                select face).ToList();
            if (faces.Count != 1)
            {
                return null;
            }
            var top = faces[0];
            // The curve is oriented as the edge runs around the top face.
            return edge.AsCurveFollowingFace(top);
        }
    }
}
