/*
 * Builds a flat, closed outline at a level below the picked geometry, plus an extrusion height
 * that spans from 2 below the lowest point to 2 above the highest. The two-point constructor makes
 * a four-sided box off a straight edge. The curve-list constructor flattens the picked curves and
 * closes them with three lines pushed toward `dataFromSelection.ToCenterVector`. `UpdateSolidData`
 * later takes the first `edgeCurves.Count` contour curves, possibly lowers the base and
 * re-flattens them, then closes the outline through a new last point. Whenever any closing segment
 * would be shorter than the application's short-curve tolerance, the outline fields are not
 * reassigned, and a failure while building the loop sets `SolidContour` to null.
 */
using Autodesk.Revit.DB;
using CurbRampCreator.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CurbRampCreator.Entities
{
    public class EnvRampSolid
    {
        /// <summary>
        /// Unit direction of the first edge, set only by the two-point constructor; it stays null
        /// when the curve-list constructor is used.
        /// </summary>
        public XYZ EdgeVector => edgeVector;
        /// <summary>
        /// Edge direction crossed with +Z, which turns it a quarter turn clockwise seen from above.
        /// For example, an edge along +X gives (0,-1,0).
        /// </summary>
        public XYZ ToCenterNormalizedVector => toCenterNormalizedVector;

        public CurveLoop SolidContour { get => solidContour; set => solidContour = value; }
        public double ExtrusionDistance { get => extrusionDistance; set => extrusionDistance = value; }
        public List<Curve> EdgeCurves { get => edgeCurves; set => edgeCurves = value; }
        public List<Curve> SolidContourCurves { get => solidContourCurves; set => solidContourCurves = value; }
        /// <summary>
        /// Set true only when `UpdateSolidData` closes the outline through the extra fourth point,
        /// and false on its other successful path.
        /// </summary>
        public bool NeedToSwapPointsAfterPickObject { get => needToSwapPointsAfterPickObject; set => needToSwapPointsAfterPickObject = value; }

        /// <summary>
        /// Taken from `doc.Application.ShortCurveTolerance`; any segment shorter than this is never
        /// passed to `Line.CreateBound`.
        /// </summary>
        private double shortCurveTolerance;
        /// <summary>
        /// Lowest Z of the input points. Unlike `bottomZ`, it carries no padding.
        /// </summary>
        private double bottomEnvelopeZ = 0;
        private double topEnvelopeZ = 0;
        /// <summary>
        /// Highest Z of the input points; `topEnvelopeZ` is this plus 2.
        /// </summary>
        private double topZ = 0;
        /// <summary>
        /// Plane on which every contour curve lies: `bottomEnvelopeZ` minus 2.
        /// </summary>
        private double bottomZ = 0;
        private CurveLoop solidContour = null;
        private List<Curve> solidContourCurves = null;
        private List<Curve> edgeCurves = null;
        /// <summary>
        /// Always `topEnvelopeZ - bottomZ`, which equals the Z spread plus 4.
        /// </summary>
        private double extrusionDistance = 0;
        private bool needToSwapPointsAfterPickObject = false;
        private XYZ edgeVector = null;
        private XYZ toCenterNormalizedVector = null;
        // default double sided solid by two points
        public EnvRampSolid(Document doc, XYZ point1, XYZ point2)
        {
            // Worked example: Z values 5 and 8 give bottomEnvelopeZ 5, topZ 8, bottomZ 3,
            // topEnvelopeZ 10 and an extrusion of 7.
            needToSwapPointsAfterPickObject = false;
            shortCurveTolerance = doc.Application.ShortCurveTolerance;
            this.bottomEnvelopeZ = Math.Min(point1.Z, point2.Z);
            this.topZ = Math.Max(point1.Z, point2.Z);
            this.bottomZ = bottomEnvelopeZ - 2;
            this.topEnvelopeZ = topZ + 2;
            this.extrusionDistance = Math.Abs(topEnvelopeZ - bottomZ);

            var env1 = new XYZ(point1.X, point1.Y, bottomZ);
            var env2 = new XYZ(point2.X, point2.Y, bottomZ);

            // If the two points share X and Y, this difference is the zero vector, so the contour
            // is never built. The check below finds `env1`–`env2` shorter than the tolerance.
            this.edgeVector = (env2 - env1).Normalize();
            this.toCenterNormalizedVector = edgeVector.CrossProduct(XYZ.BasisZ);

            // The far side of the box is the edge shifted 10 along the perpendicular. The corners
            // run env1, env2, env4, env3, so the four lines join end to start.
            var env4 = env2 + toCenterNormalizedVector * 10;
            var env3 = env1 + toCenterNormalizedVector * 10;
            try
            {
                // If any side is too short, `solidContour` keeps its initial null.
                if (!CheckIfAnyLineLesserThanShortCurveTolerance(shortCurveTolerance, (env1, env2), (env2, env4), (env4, env3), (env3, env1)))
                {
                    var l1 = Line.CreateBound(env1, env2);
                    var l2 = Line.CreateBound(env2, env4);
                    var l3 = Line.CreateBound(env4, env3);
                    var l4 = Line.CreateBound(env3, env1);
                    this.solidContourCurves = new List<Curve>() { l1, l2, l3, l4 };
                    this.solidContour = CurveLoop.Create(this.solidContourCurves);
                }
            }
            catch (Exception)
            {
                this.solidContour = null;
            }
        }
        /// <summary>
        /// `curves` must be non-empty and in chain order, each ending where the next begins;
        /// `First()` throws on an empty sequence, and `CurveLoop.Create` needs a continuous chain.
        /// </summary>
        public EnvRampSolid(Document doc, List<Curve> curves, DataFromSelection dataFromSelection)
        {
            shortCurveTolerance = doc.Application.ShortCurveTolerance;
            // Z extremes are taken from every real point of every curve, not only the endpoints,
            // so a sagging spline still lies inside the envelope.
            var allPoints = curves.SelectMany(x => Common.GeomUtils.GetRealPointsFromPolylineOrCurve(x, false)).ToList();
            this.bottomEnvelopeZ = allPoints.Select(x => x.Z).OrderBy(y => y).First();
            this.topZ = allPoints.Select(x => x.Z).OrderByDescending(y => y).First();
            this.bottomZ = bottomEnvelopeZ - 2;
            this.topEnvelopeZ = topZ + 2;
            this.extrusionDistance = Math.Abs(topEnvelopeZ - bottomZ);

            var sketchCurves = new List<Curve>();
            this.edgeCurves = new List<Curve>();
            foreach (var item in curves)
            {
                Curve curve = null;
                var line = item as Line;
                if (line != null)
                {
                    var po1 = line.GetEndPoint(0);
                    var po2 = line.GetEndPoint(1);
                    curve = Line.CreateBound(
                        new XYZ(po1.X, po1.Y, bottomZ), new XYZ(po2.X, po2.Y, bottomZ));
                }
                else
                {
                    // A non-line curve is tessellated, its points are dropped to `bottomZ`, and a
                    // non-periodic Hermite spline is fitted through them. The result therefore
                    // follows the tessellation rather than the exact original.
                    var points = item.Tessellate().ToList();
                    var newPoints = points.Select(TranslateNPointXY).ToList();
                    curve = HermiteSpline.Create(newPoints, false); // create a nonperiodic spline
                }
                sketchCurves.Add(curve);
                // The same flattened curves are stored as `edgeCurves`. Later, `UpdateSolidData`
                // uses its count to separate the edge curves from the closing lines.
                this.edgeCurves.Add(curve);
            }
            // The chord from the start of the first curve to the end of the last one is the
            // reference for how far the closing lines must reach.
            var topP1 = sketchCurves.First().GetEndPoint(0);
            var topP2 = sketchCurves.Last().GetEndPoint(1);
            if (!CheckIfAnyLineLesserThanShortCurveTolerance(shortCurveTolerance, (topP1, topP2)))
            {
                var topLine = Line.CreateBound(topP1, topP2);
                // `maxDistance` is the farthest flattened point from that chord. Adding 15 puts
                // the far side past the whole edge. For example, a bulge of 4 pushes both corners
                // 19 along `ToCenterVector`.
                var maxDistance = sketchCurves.SelectMany(x => GeomUtils.GetRealPointsFromPolylineOrCurve(x, false))
                    .Select(y => topLine.Distance(y)).Max();
                var botP3 = topP2 + (maxDistance + 15) * dataFromSelection.ToCenterVector;
                var botP4 = topP1 + (maxDistance + 15) * dataFromSelection.ToCenterVector;
                try
                {
                    if (!CheckIfAnyLineLesserThanShortCurveTolerance(shortCurveTolerance, (topP2, botP3), (botP3, botP4), (botP4, topP1)))
                    {
                        // Lines run from topP2 to botP3, then to botP4, then back to topP1, so the
                        // loop closes onto the first edge curve's start.
                        var l3 = Line.CreateBound(topP2, botP3);
                        var l2 = Line.CreateBound(botP3, botP4);
                        var l1 = Line.CreateBound(botP4, topP1);
                        sketchCurves.Add(l3);
                        sketchCurves.Add(l2);
                        sketchCurves.Add(l1);

                        this.solidContourCurves = sketchCurves;
                        this.solidContour = CurveLoop.Create(this.solidContourCurves);
                    }
                }
                catch (Exception)
                {
                    this.solidContour = null;
                }
            }
            else
            {
                this.solidContour = null;
            }
        }

        /// <summary>
        /// `points` must be non-empty; only its last point and, when there are exactly four, its
        /// third point are used. `solidContourCurves` and `edgeCurves` must already be set by the
        /// curve-list constructor.
        /// </summary>
        public void UpdateSolidData(Document _doc, bool isDefaultBox, bool isLeftFirst, bool isFirstEntry, List<XYZ> points)
        {
            var p4 = points.Last();
            var isNewSolid = false;
            // Only a lower point moves the base plane, so only then must the edge curves be
            // re-flattened. A higher point just raises the top and the extrusion height.
            if (p4.Z < bottomEnvelopeZ)
            {
                bottomEnvelopeZ = p4.Z;
                bottomZ = bottomEnvelopeZ - 2;
                extrusionDistance = Math.Abs(topEnvelopeZ - bottomZ);
                isNewSolid = true;
            }
            else if (p4.Z > topZ)
            {
                topZ = p4.Z;
                topEnvelopeZ = topZ + 2;
                extrusionDistance = Math.Abs(topEnvelopeZ - bottomZ);
            }
            var sketchCurves = new List<Curve>();

            // The first `edgeCurves.Count` contour curves are the edge part; the earlier closing
            // lines after them are dropped and rebuilt below.
            foreach (var item in this.solidContourCurves.Take(this.edgeCurves.Count))
            {
                if (isNewSolid)
                {
                    Curve curve = null;
                    var line = item as Line;
                    if (line != null)
                    {
                        var po1 = line.GetEndPoint(0);
                        var po2 = line.GetEndPoint(1);
                        curve = Line.CreateBound(
                            new XYZ(po1.X, po1.Y, bottomZ), new XYZ(po2.X, po2.Y, bottomZ));
                    }
                    else
                    {
                        var points1 = item.Tessellate().ToList();
                        var newPoints = points1.Select(TranslateNPointXY).ToList();
                        // `TranslateNPointXY` reads `bottomZ` at call time, so it uses the lowered
                        // value set above.
                        curve = HermiteSpline.Create(newPoints, false); // create a nonperiodic spline
                    }
                    sketchCurves.Add(curve);
                }
                else
                {
                    sketchCurves.Add(item);
                }
            }
            if (isDefaultBox)
            {
                if (!isLeftFirst)
                {
                    if (isFirstEntry)
                    {
                        // Reversing the list order and each curve together keeps the chain
                        // connected end to start, running the other way.
                        sketchCurves = sketchCurves.Reverse<Curve>().Select(x=>x.CreateReversed()).ToList();
                    }
                }
            }

            Line extraLine = null;
            Line extraLine1 = null;
            XYZ earlypt = null;
            XYZ currentPoint = null;
            // The new last point is dropped to the base plane so that the closing lines stay
            // coplanar with the edge curves.
            var newPt = new XYZ(p4.X, p4.Y, bottomZ);
            earlypt = sketchCurves.First().GetEndPoint(0);
            currentPoint = sketchCurves.Last().GetEndPoint(1);
            var isExtraPointAdded = false;
            // extra points for solving missing gables
            if (points.Count == 4)
            {
                var extraPoint = new XYZ(points[2].X, points[2].Y, bottomZ);
                var extraLine2 = Line.CreateBound(currentPoint, extraPoint);
                sketchCurves.Add(extraLine2);
                currentPoint = extraPoint;
                if (CheckIfAnyLineLesserThanShortCurveTolerance(_doc, shortCurveTolerance, sketchCurves.Last(), earlypt, newPt))
                {
                    isExtraPointAdded = true;
                }
            }
            try
            {
                // On a crossing, the extra line is discarded, and the outline goes from the edge's
                // end to the new point, then to the third point, then back to the start.
                if (isExtraPointAdded)
                {
                    var dispalceSketchCurves = new List<Curve>();
                    dispalceSketchCurves.AddRange(sketchCurves.Take(sketchCurves.Count - 1));
                    var newP = currentPoint;
                    currentPoint = dispalceSketchCurves.Last().GetEndPoint(1);
                    if (!CheckIfAnyLineLesserThanShortCurveTolerance(shortCurveTolerance, (currentPoint, newPt), (newPt, newP), (newP, earlypt)))
                    {
                        extraLine = Line.CreateBound(currentPoint, newPt);
                        extraLine1 = Line.CreateBound(newPt, newP);
                        var extraLine2 = Line.CreateBound(newP, earlypt);
                        dispalceSketchCurves.Add(extraLine);
                        dispalceSketchCurves.Add(extraLine1);
                        dispalceSketchCurves.Add(extraLine2);
                        this.solidContourCurves = dispalceSketchCurves;
                        this.solidContour = CurveLoop.Create(this.solidContourCurves);
                        needToSwapPointsAfterPickObject = true;
                    }
                }
                else
                {
                    // Without a crossing, a four-point call keeps the extra line, and the outline
                    // goes from the third point to the new point and back to the start. In either
                    // branch, a too-short segment leaves the previous contour and curves in place.
                    if (!CheckIfAnyLineLesserThanShortCurveTolerance(shortCurveTolerance, (currentPoint, newPt), (newPt, earlypt)))
                    {
                        extraLine = Line.CreateBound(currentPoint, newPt);
                        extraLine1 = Line.CreateBound(newPt, earlypt);
                        sketchCurves.Add(extraLine);
                        sketchCurves.Add(extraLine1);
                        this.solidContourCurves = sketchCurves;
                        this.solidContour = CurveLoop.Create(this.solidContourCurves);
                        needToSwapPointsAfterPickObject = false;
                    }
                }
            }
            catch (Exception)
            {
                this.solidContour = null;
            }
        }
        /// <summary>
        /// Returns false when the two points are closer than the tolerance. Otherwise it builds the
        /// line between them and reports whether it meets `lastCurveBeforeNewPoint`.
        /// </summary>
        private bool CheckIfAnyLineLesserThanShortCurveTolerance(Document doc, double shortCurveTolerance, Curve lastCurveBeforeNewPoint, XYZ earlypt, XYZ newPt)

        {
            bool solution = false;

            if (!CheckIfAnyLineLesserThanShortCurveTolerance(shortCurveTolerance, (earlypt, newPt)))
            {
                var line = Line.CreateBound(earlypt, newPt);
                // `VersionNumber` is parsed as an integer to pick the intersection routine; a
                // non-numeric value would make `Convert.ToInt32` throw.
                var versionNr = Convert.ToInt32(doc.Application.VersionNumber);
                if (versionNr < 2027)
                {
                    solution = GeomUtils.DoesLinesIntersectOrOverlap(line, lastCurveBeforeNewPoint);
                }
                else
                {
                    solution = GeomUtils.IntersectsNew(line, lastCurveBeforeNewPoint);
                }
            }
            return solution;
        }

        /// <summary>
        /// Returns true at the first pair whose distance is below the tolerance, so a pair of
        /// identical points always counts. With a tolerance of zero or less, it always returns
        /// false.
        /// </summary>
        public static bool CheckIfAnyLineLesserThanShortCurveTolerance(double shortCurveTolerance, (XYZ, XYZ) p1, (XYZ, XYZ) p2, (XYZ, XYZ) p3, (XYZ, XYZ) p4)
        {
            var solution = false;
            if (p1.Item1.DistanceTo(p1.Item2) < shortCurveTolerance) { return true; }
            if (p2.Item1.DistanceTo(p2.Item2) < shortCurveTolerance) { return true; }
            if (p3.Item1.DistanceTo(p3.Item2) < shortCurveTolerance) { return true; }
            if (p4.Item1.DistanceTo(p4.Item2) < shortCurveTolerance) { return true; }
            return solution;
        }
        public static bool CheckIfAnyLineLesserThanShortCurveTolerance(double shortCurveTolerance, (XYZ, XYZ) p1, (XYZ, XYZ) p2, (XYZ, XYZ) p3)
        {
            var solution = false;
            if (p1.Item1.DistanceTo(p1.Item2) < shortCurveTolerance) { return true; }
            if (p2.Item1.DistanceTo(p2.Item2) < shortCurveTolerance) { return true; }
            if (p3.Item1.DistanceTo(p3.Item2) < shortCurveTolerance) { return true; }
            return solution;
        }
        public static bool CheckIfAnyLineLesserThanShortCurveTolerance(double shortCurveTolerance, (XYZ, XYZ) p1, (XYZ, XYZ) p2)
        {
            var solution = false;
            if (p1.Item1.DistanceTo(p1.Item2) < shortCurveTolerance) { return true; }
            if (p2.Item1.DistanceTo(p2.Item2) < shortCurveTolerance) { return true; }
            return solution;
        }
        public static bool CheckIfAnyLineLesserThanShortCurveTolerance(double shortCurveTolerance, (XYZ, XYZ) p1)
        {
            var solution = false;
            if (p1.Item1.DistanceTo(p1.Item2) < shortCurveTolerance) { return true; }
            return solution;
        }
        /// <summary>
        /// Keeps X and Y and replaces Z with the current `bottomZ`.
        /// </summary>
        private XYZ TranslateNPointXY(XYZ p)
        {
            return new XYZ(p.X, p.Y, bottomZ);
        }
    }
}
