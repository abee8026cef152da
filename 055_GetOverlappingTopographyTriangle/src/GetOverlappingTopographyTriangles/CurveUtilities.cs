/*
 * Extension helpers for Revit curves and points: testing whether two curves coincide, ordering and
 * reversing curves end to end, finding a curve normal, converting units and angles, mapping
 * between plane UV and model points, and grouping loose curves into loops. GetCurveLoops builds
 * each loop by taking the first remaining curve and calling TryExtendChain until the chain stops
 * growing, and both rely on the static tolerance. OrderCurvesEndToEnd uses ReverseCurve to flip a
 * matched curve whose end, rather than its start, meets the previous curve. DrawEndpoints and
 * DrawCurves create model curves, so they need a Revit transaction open on the document.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Visual;

namespace GetOverlappingTopographyTriangles
{
    static class CurveUtilities
    {
        /// <summary>
        /// Endpoint gap of 0.001, in the curves' own units, that TryExtendChain accepts as
        /// touching.
        /// </summary>
        static double tolerance = 1.0 / 1000.0;

        /// <summary>
        /// Two curves count as the same when their lengths, rounded to 9 decimals, are exactly
        /// equal and the start of a matches either end of b, so opposite orientations still match.
        /// The end of a is never compared, and only endpoints are checked, not the shape between
        /// them.
        /// </summary>
        public static bool AreCurvesCoincident(this Curve a, Curve b)
        {
            bool isSameLine = false;

            // First check length
            double aLen = Math.Round(a.Length, 9);
            double bLen = Math.Round(b.Length, 9);
            if (aLen.Equals(bLen))
            {
                // if they have the same length and start / end points are within tolerance, 
                // then they can be assumed to be same curve

                XYZ ap1 = MeshGeometryExtensions.RoundCoordinates(a.GetEndPoint(0), 9);
                // Both points go through RoundCoordinates with 9 before IsAlmostEqualTo applies
                // Revit's own tolerance.
                XYZ bp1 = MeshGeometryExtensions.RoundCoordinates(b.GetEndPoint(0), 9);
                if (ap1.IsAlmostEqualTo(bp1))
                {
                    isSameLine = true;
                }
                else
                {
                    bp1 = MeshGeometryExtensions.RoundCoordinates(b.GetEndPoint(1), 9);
                    if (ap1.IsAlmostEqualTo(bp1))
                    {
                        isSameLine = true;
                    }
                }
            }

            return isSameLine;
        }

        /// <summary>
        /// Reorders the list in place so that each curve's end meets the next curve's start. For
        /// each position it searches the later curves for a start within snapDistance of the
        /// current end, and failing that for an end, then moves the match into the next slot,
        /// reversing it in the second case. A position with no match keeps whatever curve follows
        /// it, so one gap leaves the rest only partly ordered.
        /// </summary>
        private static void OrderCurvesEndToEnd(List<Curve> crvs)
        {
            // Evaluates to about 0.0052 in the curves' units, looser than the tolerance used by
            // TryExtendChain.
            double snapDistance = 0.08333333333333333 / 16;
            int count = crvs.Count;

            for (int current = 0; current < count; current++)
            {
                XYZ endPoint = crvs[current].GetEndPoint(1);

                for (int candidate = current + 1; candidate < count; candidate++)
                {
                    XYZ candidatePoint = crvs[candidate].GetEndPoint(0);
                    if (snapDistance > candidatePoint.DistanceTo(endPoint))
                    {
                        // When the match is already in the next slot, no swap is needed; otherwise
                        // the displaced curve takes the candidate's slot and can still be matched
                        // later.
                        if (current + 1 != candidate)
                        {
                            Curve swap = crvs[current + 1];
                            crvs[current + 1] = crvs[candidate];
                            crvs[candidate] = swap;
                        }
                        break;
                    }

                    candidatePoint = crvs[candidate].GetEndPoint(1);
                    if (snapDistance > candidatePoint.DistanceTo(endPoint))
                    {
                        // A match by its end point is reversed so that its start meets the current
                        // end, e.g. if current ends at P and the candidate runs Q→P, it becomes
                        // P→Q.
                        if (current + 1 == candidate)
                        {
                            crvs[current + 1] = ReverseCurve(crvs[candidate]);
                        }
                        else
                        {
                            Curve swap = crvs[current + 1];
                            crvs[current + 1] = ReverseCurve(crvs[candidate]);
                            crvs[candidate] = swap;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Lines are rebuilt with their endpoints swapped, and arcs through the swapped endpoints
        /// plus the point at normalized parameter 0.5, so the same arc is kept; any other curve
        /// type is returned unchanged, not reversed.
        /// </summary>
        private static Curve ReverseCurve(Curve crv)
        {
            Curve reversed;
            if (crv is Line)
            {
                reversed = Line.CreateBound(crv.GetEndPoint(1), crv.GetEndPoint(0));
            }
            else if (crv is Arc)
            {
                reversed = Arc.Create(crv.GetEndPoint(1), crv.GetEndPoint(0), crv.Evaluate(0.5, true));
            }
            else
            {
                reversed = crv;
            }

            return reversed;
        }

        /// <summary>
        /// Marks each point with a full circle of radius 2 in a horizontal plane centred on it,
        /// each on its own new sketch plane.
        /// </summary>
        private static void DrawEndpoints(Document doc, List<XYZ> endpoints)
        {
            foreach (XYZ endpoint in endpoints)
            {
                Plane arcPlane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, endpoint);
                Arc arc = Arc.Create(arcPlane, 2, 0, 2 * Math.PI);
                SketchPlane sketchPlane = SketchPlane.Create(doc, arcPlane);
                doc.Create.NewModelCurve(arc, sketchPlane);
            }
        }

        /// <summary>
        /// Adds each curve as a model curve on a new horizontal sketch plane through the curve's
        /// start point.
        /// </summary>
        private static void DrawCurves(Document doc, List<Curve> crvs)
        {
            foreach (Curve crv in crvs)
            {
                Plane arcPlane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, crv.GetEndPoint(0));
                SketchPlane sketchPlane = SketchPlane.Create(doc, arcPlane);
                doc.Create.NewModelCurve(crv, sketchPlane);
            }
        }

        /// <summary>
        /// Finds a unit vector perpendicular to the curve from its tessellated points. With two
        /// points it crosses the chord with Z, or with Y when the chord is vertical, e.g. chord
        /// (3,4,0) × Z = (4,-3,0), normalized to (0.8,-0.6,0). Otherwise it crosses the chord with
        /// each point's offset from the start until a product is nonzero. If every point lies on
        /// the chord, the last zero-length product is returned.
        /// </summary>
        internal static XYZ ComputeCurveNormal(Curve curve)
        {
            XYZ normalVector = null;
            List<XYZ> tessellated = curve.Tessellate().ToList();
            int count = tessellated.Count;
            XYZ ptLast = tessellated.Last() - tessellated.First();

            if (count.Equals(2))
            {
                // Sum of the absolute X and Y chord components; at or below 1e-9 the chord is
                // vertical, so crossing it with Z would give zero and Y is used instead.
                double xySquaredDistance = Math.Abs(ptLast.X) + Math.Abs(ptLast.Y);

                XYZ normalTest = xySquaredDistance > 1e-9 ? XYZ.BasisZ : XYZ.BasisY;
                normalVector = ptLast.CrossProduct(normalTest);
                normalVector = normalVector.Normalize();
            }

            if (null == normalVector)
            {
                // Index 0 gives a zero offset, which the IsZeroLength test skips, so the search
                // effectively starts at the second point.
                for (int i = 0; i < count - 1; i++)
                {
                    XYZ ptTest = tessellated[i] - tessellated.First();
                    normalVector = ptLast.CrossProduct(ptTest);
                    if (false == normalVector.IsZeroLength())
                    {
                        normalVector = normalVector.Normalize();
                        break;
                    }
                }
            }

            return normalVector;
        }

        /// <summary>
        /// Multiplies by 304.8, e.g. 2.0 becomes 609.6.
        /// </summary>
        internal static double FeetToMillimeters(this double decimalDegrees)
        {
            double decimalFeet = decimalDegrees * 304.8;
            return decimalFeet;
        }

        /// <summary>
        /// Divides by 304.8, the inverse of FeetToMillimeters, e.g. 609.6 becomes 2.0.
        /// </summary>
        internal static double MillimetersToFeet(this double internalUnit)
        {
            double decimalMM = internalUnit / 304.8;
            return decimalMM;
        }

        /// <summary>
        /// e.g. 90 becomes π/2.
        /// </summary>
        internal static double DegreesToRadians(this double degrees)
        {
            double radians = degrees * Math.PI / 180;
            return radians;
        }

        /// <summary>
        /// Maps plane coordinates to model space along the plane's XVec and YVec, e.g. (2,3) on a
        /// plane with origin (1,0,0) and unit X and Y axes gives (3,3,0).
        /// </summary>
        internal static XYZ UvToPoint(this UV point, Plane plane)
        {
            XYZ xyz = plane.Origin + point.U * plane.XVec + point.V * plane.YVec;
            return xyz;
        }

        /// <summary>
        /// Projects the point onto the plane and returns its UV; any exception from Project is
        /// swallowed and null is returned.
        /// </summary>
        internal static UV PointToUv(this XYZ point, Plane plane)
        {
            UV uv = null;
            try
            {
                double distance = 0;
                plane.Project(point, out uv, out distance);
            }
            catch
            {
            }

            return uv;
        }

        /// <summary>
        /// Lazily splits the list into loops and consumes it as it goes: curves are removed while
        /// each loop is built, so the list is emptied only as far as the result is enumerated. Each
        /// loop holds whatever chains within tolerance from the first remaining curve, and an
        /// isolated curve is passed to CurveLoop.Create on its own.
        /// </summary>
        public static IEnumerable<CurveLoop> GetCurveLoops(this List<Curve> crvs)
        {
            while (crvs.Count > 0)
            {
                var loop = new List<Curve>();
                loop.Add(crvs.First());
                crvs.RemoveAt(0);
                while (crvs.TryExtendChain(loop))
                {
                    // Ends early when no loose curves are left to attach.
                    if (crvs.Count == 0)
                    {
                        break;
                    }
                }

                yield return CurveLoop.Create(loop);
            }
        }

        /// <summary>
        /// Attaches at most one curve per call. The first curve in geometry whose start lies within
        /// tolerance of the chain's end is appended, or one whose end lies within tolerance of the
        /// chain's start is prepended, and that curve is removed from geometry. Curves that touch
        /// only in the opposite orientation are never matched. Returns false when nothing is
        /// attached.
        /// </summary>
        public static bool TryExtendChain(
            this List<Curve> geometry,
            List<Curve> loop)
        {
            var output = false;
            Curve loopFront = loop.First();
            Curve loopRear = loop.Last();
            foreach (var geom in geometry)
            {
                double Rear2Front = loopRear.GetEndPoint(1).DistanceTo(geom.GetEndPoint(0));
                if (Rear2Front < tolerance)
                {
                    loop.Add(geom);
                    // Breaking right after Remove keeps the foreach from advancing over the
                    // modified list, which would throw.
                    geometry.Remove(geom);
                    output = true;
                    break;
                }

                double Front2Rear = loopFront.GetEndPoint(0).DistanceTo(geom.GetEndPoint(1));
                if (Front2Rear < tolerance)
                {
                    loop.Insert(0, geom);
                    geometry.Remove(geom);
                    output = true;
                    break;
                }
            }
            return output;
        }
    }
}
