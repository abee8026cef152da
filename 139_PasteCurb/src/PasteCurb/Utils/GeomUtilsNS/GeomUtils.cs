/*
 * Static Revit geometry helpers that pull curves out of element geometry, clean them up, chain
 * them into connected loops and orient those loops. A typical path runs from CollectCurveList,
 * through the overlap pruning of RemoveInnerLines and SplitIntersectingLines, then chaining by one
 * of the SortByLoops variants, merging of tangent runs into splines, and finally ReorderByNesting,
 * which alternates orientation by nesting depth. The class holds no state, so calls can come in
 * any order. Point-matching tolerances differ between methods (1e-5, 1e-3, 0.03 and others), so
 * points that join in one routine may not join in another. The DirectShape helpers write Generic
 * Model elements into the document.
 */
using Autodesk.Revit.DB;

using PasteCurb.Common.DTOClasses;
using PasteCurb.Common.EdgeCollectorNS;
using PasteCurb.Common.Comparers.RTreeXYZComparerNS;
using PasteCurb.IoC;

using System;
using System.Collections.Generic;

using System.Linq;

using PasteCurb.Common.MultilangManagerNS;
using RTree;
using Rectangle = RTree.Rectangle;

namespace PasteCurb.Utils.GeomUtilsNS
{
    public static class GeomUtils
    {
        #region Draw
        /// <summary>
        /// Creates a separate DirectShape for each curve, so N curves give N elements. Like every
        /// DirectShape helper here, it changes the document and needs an open Revit transaction.
        /// </summary>
        public static void DrawLinesDirectShapes(Document doc, List<Curve> curveList)
        {
            foreach (Curve curve in curveList)
            {
                WireframeBuilder wireframeBuilder = new WireframeBuilder();
                ElementId categoryId = new ElementId(BuiltInCategory.OST_GenericModel);
                wireframeBuilder.AddCurve(curve);
                DirectShape.CreateElement(doc, categoryId).SetShape(wireframeBuilder);
            }
        }
        public static void DrawLinesDirectShapes(Document doc, Curve curve)
        {
            DrawLinesDirectShapes(doc, new List<Curve> { curve });
        }

        /// <summary>
        /// A null curve returns null and creates nothing. Otherwise it wraps the single curve in a
        /// wireframe shape.
        /// </summary>
        public static DirectShape CreateDirectShape(Document doc, Curve curve)
        {
            if (curve == null)
            {
                return null;
            }
            WireframeBuilder wireframeBuilder = new WireframeBuilder();
            ElementId categoryId = new ElementId(BuiltInCategory.OST_GenericModel);
            wireframeBuilder.AddCurve(curve);
            DirectShape ds = DirectShape.CreateElement(doc, categoryId);
            ds.SetShape(wireframeBuilder);
            return ds;
        }
        /// <summary>
        /// Passes the geometry object straight to SetShape, so its type must be one that a
        /// DirectShape accepts.
        /// </summary>
        public static DirectShape CreateDirectShape(Document doc, GeometryObject geometryObject)
        {
            ElementId categoryId = new ElementId(BuiltInCategory.OST_GenericModel);
            DirectShape ds = DirectShape.CreateElement(doc, categoryId);
            ds.SetShape(new List<GeometryObject>() { geometryObject });
            return ds;
        }
        /// <summary>
        /// Puts every curve into one wireframe, which gives a single element, unlike
        /// DrawLinesDirectShapes. A null or empty list returns null.
        /// </summary>
        public static DirectShape CreateDirectShape(Document doc, List<Curve> curveList)
        {
            if (!curveList.IsNotNullOrEmpty()) return null;
            WireframeBuilder wireframeBuilder = new WireframeBuilder();
            ElementId categoryId = new ElementId(BuiltInCategory.OST_GenericModel);
            curveList.ForEach((curve) => wireframeBuilder.AddCurve(curve));
            DirectShape ds = DirectShape.CreateElement(doc, categoryId);
            ds.SetShape(wireframeBuilder);
            return ds;
        }
        #endregion

        #region Sort
        /// <summary>
        /// Chains curves into loops by joining each curve's end point to a curve whose start or end
        /// lies within 1e-3. When only the end matches, the candidate is reversed so the loop keeps
        /// running one way. The list must hold at least one curve, because index 0 is read before
        /// any check. The while loop stops once every input curve has been placed, and the last
        /// open loop is then added after it.
        /// </summary>
        public static List<List<Curve>> SortByLoops(List<Curve> curveList)
        {
            RTree<Curve> curvesRTree = GetRTree(curveList);
            HashSet<Curve> includedCurves = new HashSet<Curve>();
            Curve currentCurve = curveList[0];
            includedCurves.Add(currentCurve);
            List<Curve> loop = new List<Curve>();
            loop.Add(currentCurve);
            List<List<Curve>> loops = new List<List<Curve>>();
            while (includedCurves.Count != curveList.Count)
            {
                // The search box covers the whole current curve plus 0.1 of padding, not only its
                // end point. The distance test below then picks out true neighbours from these
                // candidates.
                Rectangle rectEnd1 = GetRectangle(currentCurve);
                // Curves whose boxes overlap the query box and curves whose boxes contain it are
                // merged, so a neighbour is found whichever of the two boxes encloses the other.
                List<Curve> curvesToEnd1 = curvesRTree.Intersects(rectEnd1).Union(curvesRTree.Contains(rectEnd1)).ToList();

                var nextCurve = curvesToEnd1
                    .FirstOrDefault(curve => curve.GetEndPoint(0).DistanceTo(currentCurve.GetEndPoint(1)) < 1e-3 && !includedCurves.Contains(curve));

                if (nextCurve != null)
                {
                    includedCurves.Add(nextCurve);
                    loop.Add(nextCurve);
                    currentCurve = nextCurve;
                    continue;
                }

                nextCurve = curvesToEnd1
                    .FirstOrDefault(curve => curve.GetEndPoint(1).DistanceTo(currentCurve.GetEndPoint(1)) < 1e-3 && !includedCurves.Contains(curve));

                if (nextCurve != null)
                {
                    includedCurves.Add(nextCurve);
                    // The reversed copy goes into the loop, but the original stays in
                    // includedCurves, so membership checks still match the instances held in
                    // curveList.
                    loop.Add(nextCurve.CreateReversed());
                    currentCurve = nextCurve.CreateReversed();
                    continue;
                }
                // Neither end matched, so the current loop is closed. A copy is stored because
                // loop is cleared and reused for the next loop, which starts from the first curve
                // not yet placed.
                loops.Add(new List<Curve>(loop));
                loop.Clear();

                currentCurve = curveList
                    .FirstOrDefault(curve => !includedCurves.Contains(curve));
                if (currentCurve != null)
                {
                    loop.Add(currentCurve);
                    includedCurves.Add(currentCurve);
                    continue;
                }
            }

            loops.Add(loop);
            return loops;
        }

        private static RTree<Curve> GetRTree(List<Curve> curveList)
        {
            var tree = new RTree<Curve>();
            foreach (var curve in curveList)
            {
                var rect = GetRectangle(curve);
                tree.Add(rect, curve);
            }
            return tree;
        }

        /// <summary>
        /// Builds an axis-aligned 3D box from the tessellated points, padded by 0.1 on every side.
        /// The bounds are narrowed to float for the RTree, which is why the padding also covers
        /// rounding.
        /// </summary>
        private static Rectangle GetRectangle(Curve curve)
        {
            var xYZs = curve.Tessellate();
            var minX = xYZs.Min(xyz => xyz.X) - 0.1;
            var maxX = xYZs.Max(xyz => xyz.X) + 0.1;
            var minY = xYZs.Min(xyz => xyz.Y) - 0.1;
            var maxY = xYZs.Max(xyz => xyz.Y) + 0.1;
            var minZ = xYZs.Min(xyz => xyz.Z) - 0.1;
            var maxZ = xYZs.Max(xyz => xyz.Z) + 0.1;

            return new Rectangle((float)minX, (float)minY, (float)maxX, (float)maxY, (float)minZ, (float)maxZ);
        }

        /// <summary>
        /// Grows each loop from both ends without reversing any curve. It first appends a curve
        /// whose start meets the loop's last end, then prepends a curve whose end meets the loop's
        /// first start, with a tolerance of 1e-5. When neither end grows, the loop is stored and a
        /// new one starts from the first unused curve. An empty input gives an empty result.
        /// </summary>
        public static List<List<Curve>> SortByLoops2(IList<Curve> curveList)
        {
            var loops = new List<List<Curve>>();
            if (!curveList.Any()) return loops;
            var includedCurveList = new List<Curve>();

            var loop = new List<Curve>();
            var currentCurve = curveList.First();
            loop.Add(currentCurve);
            includedCurveList.Add(currentCurve);

            while (currentCurve != null)
            {
                {
                    var curveEnd2 = loop.Last().GetEndPoint(1);
                    var nextCurve = curveList.Except(includedCurveList)
                        .FirstOrDefault(curve => curve.GetEndPoint(0).DistanceTo(curveEnd2) < 1e-5);
                    if (nextCurve != null)
                    {
                        includedCurveList.Add(nextCurve);
                        loop.Add(nextCurve);
                        continue;
                    }
                }

                {
                    var curveEnd1 = loop.First().GetEndPoint(0);
                    var nextCurve = curveList.Except(includedCurveList)
                        .FirstOrDefault(curve => curve.GetEndPoint(1).DistanceTo(curveEnd1) < 1e-5);
                    if (nextCurve != null)
                    {
                        includedCurveList.Add(nextCurve);
                        // Rebuilds the list so the new curve comes first and the first curve's
                        // start stays at the front of the loop.
                        loop = new[] { nextCurve }.Concat(loop).ToList();
                        continue;
                    }
                }


                loops.Add(loop);
                loop = new List<Curve>();
                currentCurve = curveList.Except(includedCurveList).FirstOrDefault();
                // No unused curve is left, so currentCurve is null. The continue goes back to the
                // while test, which then ends the loop without adding an empty loop.
                if (currentCurve == null) continue;
                loop.Add(currentCurve);
                includedCurveList.Add(currentCurve);
            }

            return loops;
        }



        /// <summary>
        /// Treats the list as a closed ring, comparing the last curve with the first, and groups
        /// neighbours that share a type and a tangent direction. Each group is then merged by
        /// UniteCurves. Example with A,B,C,D where only A→B and D→A are tangent: B closes [A,B], C
        /// closes [C], and D, being last and tangent to A, is put in front of the first group,
        /// which gives [[D,A,B],[C]]. If every pair is tangent, the whole ring becomes one group.
        /// An empty list returns an empty list.
        /// </summary>
        public static List<Curve> SimplifyCurveList(List<Curve> iniList)
        {
            var curvesStorage = new List<List<Curve>>();
            var allCurves = new List<Curve>(iniList);
            var currentCurveList = new List<Curve>();
            var curvesCount = allCurves.Count;
            for (var i = 0; i < curvesCount; i++)
            {
                var nextI = i == curvesCount - 1 ? 0 : i + 1;
                var currentCurve = allCurves[i];
                var nextCurve = allCurves[nextI];
                var result = AreEndsTangentAndTypeSame(currentCurve, nextCurve);

                currentCurveList.Add(currentCurve);
                if (result == false)
                {
                    curvesStorage.Add(new List<Curve>(currentCurveList));
                    currentCurveList.Clear();
                }
                else if (i == allCurves.Count - 1)
                {
                    if (curvesStorage.IsNotNullOrEmpty())
                    {
                        // Merges the trailing run with the first group across the wrap-around
                        // point. The run comes first, so the curves stay in chain order.
                        currentCurveList.AddRange(curvesStorage.First());
                        curvesStorage.First().Clear();
                        curvesStorage.First().AddRange(new List<Curve>(currentCurveList));
                    }
                    else
                    {
                        curvesStorage.Add(new List<Curve>(currentCurveList));
                    }
                }
            }

            var result2 = curvesStorage.Select(UniteCurves).ToList();
            return result2;
        }

        /// <summary>
        /// Groups curves by the same ring rule as SimplifyCurveList, using the wrapped Curve of
        /// each item. Here each group becomes a HighlightedLoopPart instead of being merged into
        /// one curve.
        /// </summary>
        public static IList<HighlightedLoopPart> SimplifyCurveList2(IList<HighlightedCurve> iniList)
        {
            var curvesStorage = new List<List<HighlightedCurve>>();
            var allCurves = new List<HighlightedCurve>(iniList);
            var currentCurveList = new List<HighlightedCurve>();
            var curvesCount = allCurves.Count;
            for (var i = 0; i < curvesCount; i++)
            {
                var nextI = i == curvesCount - 1 ? 0 : i + 1;
                var currentCurve = allCurves[i];
                var nextCurve = allCurves[nextI];
                var result = AreEndsTangentAndTypeSame(currentCurve.Curve, nextCurve.Curve);

                currentCurveList.Add(currentCurve);
                if (result == false)
                {
                    curvesStorage.Add(new List<HighlightedCurve>(currentCurveList));
                    currentCurveList.Clear();
                }
                else if (i == allCurves.Count - 1)
                {
                    if (curvesStorage.IsNotNullOrEmpty())
                    {
                        currentCurveList.AddRange(curvesStorage.First());
                        curvesStorage.First().Clear();
                        curvesStorage.First().AddRange(new List<HighlightedCurve>(currentCurveList));
                    }
                    else
                    {
                        curvesStorage.Add(new List<HighlightedCurve>(currentCurveList));
                    }
                }
            }

            var result2 = curvesStorage.Select(x => new HighlightedLoopPart(x)).ToList();
            return result2;
        }

        /// <summary>
        /// Joins a chain of curves into one non-periodic HermiteSpline through their TesselteCurve
        /// points. The last point of every curve except the final one is dropped, so shared joints
        /// are not repeated. A null or empty list returns null, and a single curve is returned
        /// unchanged.
        /// </summary>
        public static Curve UniteCurves(List<Curve> curveList)
        {
            if (!curveList.IsNotNullOrEmpty()) return null;
            if (curveList.Count == 1) return curveList.First();
            var xYZList = new List<XYZ>();
            foreach (var curve in curveList)
            {
                var tessX = TesselteCurve(curve);
                xYZList.AddRange(tessX.GetRange(0, tessX.Count - 1));
                // IndexOf finds the first occurrence, so the final end point is kept when the
                // curve found is the one in the last position.
                if (curveList.IndexOf(curve) == curveList.Count - 1)
                {
                    xYZList.Add(tessX.Last());
                }
            }
            return HermiteSpline.Create(xYZList, false);
        }
        #endregion
        /// <summary>
        /// A line next to a non-line is always false. Two non-lines of different kinds, such as an
        /// arc and a spline, still reach the tangent test. The tangents are compared in plan only,
        /// with a loose tolerance of 0.2 between unit vectors, so ends that differ only in slope
        /// still count as tangent.
        /// </summary>
        public static bool AreEndsTangentAndTypeSame(Curve currentCurve, Curve nextCurve)
        {
            if (currentCurve is Line && nextCurve is not Line)
            {
                return false;
            }

            if (currentCurve is not Line && nextCurve is Line)
            {
                return false;
            }

            var currentCurveTangent = GetFlatTangentAtEnd(currentCurve, 1);
            var nextCurveTangent = GetFlatTangentAtEnd(nextCurve, 0);
            return currentCurveTangent.IsAlmostEqualTo(nextCurveTangent, 0.2);
        }

        /// <summary>
        /// BasisX of the derivative transform is the first derivative at that end parameter.
        /// Dropping Z before normalizing gives the plan direction of the curve at that end.
        /// </summary>
        public static XYZ GetFlatTangentAtEnd(Curve curve, int end)
        {
            var derivates = curve.ComputeDerivatives(curve.GetEndParameter(end), false);
            var derivatesBasis = derivates.BasisX;
            var derivatesBasisFlatten = new XYZ(derivatesBasis.X, derivatesBasis.Y, 0);
            return derivatesBasisFlatten.Normalize();
        }

        /// <summary>
        /// IsNotLineArc returns false for arcs and closed curves, and those go straight to
        /// Tessellate. Curves whose points all lie on the chord are sampled every minLength from
        /// start to end instead. Example: a line of length 0.01 gives (int)(0.01/0.0032) = 3 steps
        /// at 0, 0.0032 and 0.0064, and then the exact end point.
        /// </summary>
        public static List<XYZ> TesselteCurve(Curve curve, double minLength = 0.0032)
        {
            var isArc = IsNotLineArc(curve);

            if (!isArc)
                return curve.Tessellate().ToList();

            var arcCurve = curve;
            if (arcCurve.Length < minLength)
                return curve.Tessellate().ToList();

            var pointCoun = (int)(arcCurve.Length / minLength);
            var resultList = new List<XYZ>();
            var start = arcCurve.GetEndPoint(0);
            var truDir = (arcCurve.GetEndPoint(1) - arcCurve.GetEndPoint(0)).Normalize();
            for (var i = 0; i < pointCoun; i++)
            {
                resultList.Add((start + truDir * i * minLength));
            }
            resultList.Add(curve.GetEndPoint(1));
            return resultList;
        }

        /// <summary>
        /// Returns true for Line and for any open curve whose tessellated points all lie within
        /// 1e-5 of the unbound line through its ends. Arcs return false, and so do curves whose
        /// ends meet within 1e-5, because no chord direction exists for them.
        /// </summary>
        private static bool IsNotLineArc(Curve arcCurve)
        {
            if (arcCurve is Line)
                return true;
            if (arcCurve is Arc)
                return false;


            if (arcCurve.GetEndPoint(0).DistanceTo(arcCurve.GetEndPoint(1)) < 0.00001)
                return false;

            var startPoint = arcCurve.GetEndPoint(0);
            var endPoint = arcCurve.GetEndPoint(1);
            var line = Line.CreateUnbound(startPoint, endPoint - startPoint);

            var tesseltedPoints = arcCurve.Tessellate().ToList();
            var count = tesseltedPoints.Count(xyz => line.Project(xyz).Distance < 1e-05);
            return count == tesseltedPoints.Count;
        }

        public static double CurveListLength(List<Curve> curveList)
        {
            return curveList.Sum(x => x.Length);
        }

        /// <summary>
        /// Finds a pair where one curve contains the other, drops the contained one, and rescans
        /// from the start until no pair is left. Containment means that the start, end and middle
        /// point all pass IsContainsPoint. Enumerable.Except also removes repeated entries from the
        /// list, by default equality.
        /// </summary>
        public static List<Curve> RemoveInnerLines(List<Curve> startList)
        {
            var result = new List<Curve>(startList);
            var hasResult = true;
            while (hasResult)
            {
                hasResult = false;
                var isRemoved = false;
                for (var i = 0; i < result.Count - 1; i++)
                {
                    for (var i2 = i + 1; i2 < result.Count; i2++)
                    {
                        var curve1 = result[i];
                        var curve2 = result[i2];

                        if (IsContainedInCurve(curve1, curve2))
                        {
                            result = result.Except(new List<Curve> { curve2 }).ToList();
                            hasResult = true;
                            isRemoved = true;
                            break;
                        }

                        if (IsContainedInCurve(curve2, curve1))
                        {
                            result = result.Except(new List<Curve> { curve1 }).ToList();
                            hasResult = true;
                            isRemoved = true;
                            break;
                        }
                    }

                    if (isRemoved)
                        break;
                }
            }
            return result;
        }


        private static bool IsContainedInCurve(Curve baseCurve, Curve testCurve)
        {
            var testCurveStart = testCurve.GetEndPoint(0);
            var testCurveEnd = testCurve.GetEndPoint(1);
            var testCurveMiddlePoint = GetMiddlePoint(testCurve);
            return IsContainsPoint(baseCurve, testCurveStart)
                   && IsContainsPoint(baseCurve, testCurveEnd)
                   && IsContainsPoint(baseCurve, testCurveMiddlePoint);
        }

        /// <summary>
        /// For curves tessellated into more than two points, the middle vertex stands in for the
        /// midpoint. For two points, as with a line, the true midpoint is computed.
        /// </summary>
        private static XYZ GetMiddlePoint(Curve curve)
        {
            var tess = curve.Tessellate();
            if (tess.Count > 2)
                return tess[tess.Count / 2];
            return (tess[0] + tess[1]) * 0.5;
        }

        /// <summary>
        /// Looks for pairs where only one end of curve2 lies inside curve1, without shared end
        /// points, cuts curve1 at that end, and rescans after each cut until no partial overlap is
        /// left. When curve1 is already known to edgeCollector and the overlap also holds the other
        /// way round, the roles are swapped so that the other curve is the one cut.
        /// </summary>
        public static List<Curve> SplitIntersectingLines(List<Curve> startList, EdgeCollector edgeCollector)
        {
            var result = new List<Curve>(startList);
            var hasResult = true;
            while (hasResult)
            {
                Curve curve3;
                var hasSplit = false;
                hasResult = false;
                for (var i = 0; i < result.Count - 1; i++)
                {
                    for (var i2 = i + 1; i2 < result.Count; i2++)
                    {
                        var curve1 = result[i];
                        var curve2 = result[i2];

                        if (IsCurveStartEndPartiallyInCurve(curve1, curve2))
                        {
                            if (edgeCollector.IsCurvePresent(curve1) && IsCurveStartEndPartiallyInCurve(curve2, curve1))
                            {
                                curve1 = result[i2];
                                curve2 = result[i];
                            }

                            curve3 = SplitCurve(curve1, curve2);
                            // Only the cut piece stays; the rest of the curve is dropped.
                            result = result.Except(new List<Curve> { curve1 }).ToList();
                            result.Add(curve3);
                            hasResult = true;
                            hasSplit = true;
                            break;
                        }
                    }

                    if (hasSplit)
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Cuts at curve2's start if it lies on curve1 and keeps curve1's part before it (part 0).
        /// Otherwise it cuts at curve2's end and keeps the part after it (part 1). If neither end
        /// lies on curve1, it returns null.
        /// </summary>
        private static Curve SplitCurve(Curve curve1, Curve curve2)
        {
            var curve2End1 = curve2.GetEndPoint(0);
            var curve2End2 = curve2.GetEndPoint(1);

            if (IsContainsPoint(curve1, curve2End1))
                return MakeSplit(curve1, curve2End1, 0);

            if (IsContainsPoint(curve1, curve2End2))
                return MakeSplit(curve1, curve2End2, 1);

            return null;
        }

        /// <summary>
        /// A shared end point within 1e-5 always gives false, because touching ends do not overlap.
        /// Otherwise it is true only when exactly one of testCurve's ends lies on curve, which is
        /// the XOR below.
        /// </summary>
        private static bool IsCurveStartEndPartiallyInCurve(Curve curve, Curve testCurve)
        {
            var curve2End1 = testCurve.GetEndPoint(0);
            var curve2End2 = testCurve.GetEndPoint(1);

            if (curve2End1.DistanceTo(curve.GetEndPoint(0)) < 1e-05)
                return false;
            if (curve2End1.DistanceTo(curve.GetEndPoint(1)) < 1e-05)
                return false;

            if (curve2End2.DistanceTo(curve.GetEndPoint(0)) < 1e-05)
                return false;
            if (curve2End2.DistanceTo(curve.GetEndPoint(1)) < 1e-05)
                return false;


            return (IsContainsPoint(curve, curve2End1) && !IsContainsPoint(curve, curve2End2)) ||
                   (!IsContainsPoint(curve, curve2End1) && IsContainsPoint(curve, curve2End2));
        }

        /// <summary>
        /// A point counts as on the curve if it is within 0.03 of its projection and is either
        /// within 1e-5 of an end or more than 0.01 in parameter away from both ends. Example: a
        /// point 0.005 in parameter from the start, but farther than 1e-5 from it, returns false.
        /// </summary>
        private static bool IsContainsPoint(Curve curve, XYZ point)
        {
            var curveParStart = curve.GetEndParameter(0);
            var curveParEnd = curve.GetEndParameter(1);
            if (curve.Project(point).XYZPoint.DistanceTo(point) > 0.03)
                return false;
            var curveParProject = curve.Project(point).Parameter;
            if (point.DistanceTo(curve.GetEndPoint(0)) < 1e-05)
                return true;
            if (point.DistanceTo(curve.GetEndPoint(1)) < 1e-05)
                return true;
            return curveParProject - curveParStart > 1e-2 && curveParEnd - curveParProject > 1e-2;
        }

        /// <summary>
        /// Lines are split exactly. Other curves are tessellated, split at the segment nearest the
        /// point, and rebuilt as a HermiteSpline. Part 0 is the piece from the start to the point,
        /// and part 1 is the piece from the point to the end. When no segment could be measured
        /// (int.MinValue), the curve comes back unchanged.
        /// </summary>
        public static Curve MakeSplit(Curve curve, XYZ splitPoint, int part)
        {
            var line = curve as Line;
            if (line != null)
            {
                return MakeSplit(line, splitPoint, part);
            }
            var tesselatedPoints = TesselteCurve(curve);

            var minIndex = GetNearestTesselatedPointIndex(tesselatedPoints, splitPoint);
            if (minIndex == int.MinValue)
                return curve;
            var splittedPointListList = MakeSplitTesselated(tesselatedPoints, minIndex, splitPoint);
            return MakeSplit(splittedPointListList[part]);
        }

        /// <summary>
        /// A split point within 1e-3 of an end leaves one empty piece, returned as null, and one
        /// whole line. A point that is not on the line by IsContainsPoint also gives null.
        /// </summary>
        private static Curve MakeSplit(Line line, XYZ splitPoint, int part)
        {
            if (splitPoint.DistanceTo(line.GetEndPoint(0)) < 1e-3)
            {
                if (part == 0)
                    return null;
                if (part == 1)
                    return line;
            }

            if (splitPoint.DistanceTo(line.GetEndPoint(1)) < 1e-3)
            {
                if (part == 0)
                    return line;
                if (part == 1)
                    return null;
            }

            if (!IsContainsPoint(line, splitPoint))
            {
                return null;
            }
            var start = line.GetEndPoint(0);
            var end = line.GetEndPoint(1);
            if (part == 0)
                return Line.CreateBound(start, splitPoint);
            return Line.CreateBound(splitPoint, end);
        }

        /// <summary>
        /// Measures the split point against each segment between neighbouring tessellated points. A
        /// segment that Line.CreateBound rejects, such as one too short, is skipped. On a tie the
        /// later index wins, because only a strictly larger distance is skipped.
        /// </summary>
        private static int GetNearestTesselatedPointIndex(List<XYZ> tesselatedPoints, XYZ splitPoint)
        {
            var minIndex = int.MinValue;
            var minDistance = double.MaxValue;
            for (var i = 0; i < tesselatedPoints.Count - 1; i++)
            {
                try
                {
                    var result = Line.CreateBound(tesselatedPoints[i], tesselatedPoints[i + 1])
                        .Project(splitPoint).Distance;

                    if (result > minDistance)
                        continue;
                    minDistance = result;
                    minIndex = i;
                }
                catch (Exception)
                {
                    //ignored
                }
            }
            return minIndex;
        }

        /// <summary>
        /// Example: points P0..P4 with minIndex 2 give [P0,P1,P2,S] and [S,P3,P4]. The count
        /// expression reduces to Count − minIndex − 1, which is 2 here. Both lists pass through
        /// RTreeXYZComparer.Distinct so that S does not repeat a nearby point.
        /// </summary>
        private static List<List<XYZ>> MakeSplitTesselated(List<XYZ> tesselatedPoints, int minIndex, XYZ splitPoint)
        {
            var result = new List<List<XYZ>>();
            var curve1 = tesselatedPoints.GetRange(0, minIndex + 1);
            curve1.Add(splitPoint);
            curve1 = RTreeXYZComparer.Distinct(curve1).ToList();
            result.Add(curve1);

            var curve2 = new List<XYZ> { splitPoint };
            curve2.AddRange(tesselatedPoints.GetRange(minIndex + 1, tesselatedPoints.Count - 1 - (minIndex + 1) + 1));
            curve2 = RTreeXYZComparer.Distinct(curve2).ToList();

            result.Add(curve2);
            return result;
        }

        /// <summary>
        /// Any exception from HermiteSpline.Create, for example from a piece with too few points,
        /// returns null.
        /// </summary>
        private static Curve MakeSplit(List<XYZ> subArr)
        {
            try
            {
                return HermiteSpline.Create(subArr, false);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Converts supported geometry into a flat curve list. Faces, solids and the solid children
        /// of a GeometryElement yield their edge loops, and each face lists its own edges, so an
        /// edge shared by two faces appears twice. A GeometryInstance recurses into SymbolGeometry,
        /// which is in the symbol's coordinates. Unsupported types return an empty list.
        /// </summary>
        public static List<Curve> CollectCurveList(GeometryObject geometryObject)
        {
            if (geometryObject is Face face)
            {
                return face.GetEdgesAsCurveLoops().Select(x => x.ToList()).SelectMany(x => x).ToList();
            }
            if (geometryObject is Solid solid)
            {
                return solid.Faces.Cast<Face>().SelectMany(x => x.GetEdgesAsCurveLoops()).Select(x => x.ToList())
                    .SelectMany(x => x).ToList();
            }
            if (geometryObject is GeometryElement e)
            {
                // Only direct Solid children are read here. Instances and other objects nested in
                // the element are skipped.
                return e.Where(el => el is Solid).Cast<Solid>().SelectMany(x => x.Faces.Cast<Face>()).SelectMany(x => x.GetEdgesAsCurveLoops()).Select(x => x.ToList())
                    .SelectMany(x => x).ToList();
            }

            // Each triangle gives three edge lines. Triangles whose vertices merge under
            // RTreeXYZComparer are skipped, as are edges shorter than 0.01. An edge shared by two
            // triangles is added once per triangle.
            if (geometryObject is Mesh mesh)
            {
                var gf = new List<Curve>();
                for (var i = 0; i < mesh.NumTriangles; i++)
                {
                    var vertex = mesh.get_Triangle(i);
                    var points = new List<int> { 0, 1, 2 }.Select(vertex.get_Vertex).ToList();
                    points = RTreeXYZComparer.Distinct(points).ToList();

                    if (points.Count == 3)
                        for (var i2 = 0; i2 < points.Count; i2++)
                        {
                            var nextPointIndex = i2 == points.Count - 1 ? 0 : i2 + 1;
                            XYZ xyz1 = points[i2];
                            XYZ xyz2 = points[nextPointIndex];
                            if (xyz1.DistanceTo(xyz2) < 0.01)
                                continue;
                            var line = Line.CreateBound(xyz1, xyz2);
                            gf.Add(line);
                        }
                }

                return gf;
            }

            if (geometryObject is Curve curve)
            {
                return new List<Curve> { curve };
            }
            // Skips coordinates closer than 1 mm to the current one. Example: coordinates at 0 mm,
            // 0.5 mm and 3 mm give one line from 0 to 3. Setting j to i − 1 makes the loop's j++
            // resume at i. When no later coordinate is at least 1 mm away, i becomes −1 and no
            // line is added.
            if (geometryObject is PolyLine polyLine)
            {
                var result = new List<Curve>();

                for (var j = 0; j < polyLine.NumberOfCoordinates - 1; j++)
                {
                    var i = j + 1;
                    var previousEnd = polyLine.GetCoordinate(i).DistanceTo(polyLine.GetCoordinate(j));
                    while (previousEnd < UnitUtils.ConvertToInternalUnits(1, UnitTypeId.Millimeters))
                    {
                        i++;
                        if (i > polyLine.NumberOfCoordinates - 1)
                        {
                            i = -1;
                            break;
                        }
                        previousEnd = polyLine.GetCoordinate(i).DistanceTo(polyLine.GetCoordinate(j));
                    }


                    if (i != -1)
                    {
                        result.Add(Line.CreateBound(polyLine.GetCoordinate(j), polyLine.GetCoordinate(i)));
                        j = i - 1;
                    }
                }
                return result;
            }

            if (geometryObject is GeometryInstance instance)
            {
                return instance.SymbolGeometry.SelectMany(CollectCurveList).ToList();
            }

            return new List<Curve>();
        }

        /// <summary>
        /// Two curves match when they have the same runtime type and their tessellations have the
        /// same point count and agree point by point within 1e-3. The second curve is also tried
        /// reversed, so direction does not matter. Null on either side returns false.
        /// </summary>
        public static bool CompareCurves(Curve firstCurve, Curve secondCurve)
        {
            if (firstCurve == null || secondCurve == null)
                return false;
            if (firstCurve.GetType() != secondCurve.GetType())
                return false;
            var firstCurveTesselted = firstCurve.Tessellate().ToList();
            var secondCurveTesselted = secondCurve.Tessellate().ToList();
            if (IsTesseltedListSame(firstCurveTesselted, secondCurveTesselted))
                return true;
            secondCurveTesselted.Reverse();
            return IsTesseltedListSame(firstCurveTesselted, secondCurveTesselted);
        }

        private static bool IsTesseltedListSame(List<XYZ> firstCurveTesselted, List<XYZ> secondCurveTesselted)
        {
            if (firstCurveTesselted.Count != secondCurveTesselted.Count)
                return false;
            for (var i = 0; i < firstCurveTesselted.Count; i++)
            {
                var curve1Point = firstCurveTesselted[i];
                var curve2Point = secondCurveTesselted[i];
                if (curve1Point.DistanceTo(curve2Point) > 1e-3)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Projects the tessellated points onto Z = 0 and fits a HermiteSpline, so even a line
        /// input comes back as a spline. Any exception returns null, and callers such as IsInside
        /// filter those out.
        /// </summary>
        public static Curve FlatCurve(Curve curve)
        {
            try
            {
                var flattenPoints = curve.Tessellate().Select(x => new XYZ(x.X, x.Y, 0)).ToList();
                return HermiteSpline.Create(flattenPoints, false);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static XYZ SetElevation(XYZ point, double elevation = 0)
        {
            var result = new XYZ(point.X, point.Y, elevation);
            return result;
        }

        /// <summary>
        /// Select is lazy, so Line.CreateBound runs, and can throw on a too-short segment, only
        /// when the result is enumerated.
        /// </summary>
        public static IEnumerable<Line> SplitToLines(Curve curve)
        {
            var tessPoint = curve.Tessellate().ToList();
            var lines = tessPoint.GetRange(0, tessPoint.Count - 1)
                .Select((start, i) => Line.CreateBound(start, tessPoint[i + 1]));
            return lines;
        }

        /// <summary>
        /// Peels the loops into nesting levels. A loop that lies inside no other remaining loop
        /// belongs to the current level. Level 0 is made counter-clockwise, level 1 clockwise, and
        /// so on, and levels are returned outermost first. If some loops remain but none qualifies,
        /// for example two loops that each count as inside the other, a localized exception is
        /// thrown instead of looping forever.
        /// </summary>
        public static List<List<Curve>> ReorderByNesting(List<List<Curve>> curveLoops)
        {
            var gr = new List<List<Curve>>();
            var timeout = new List<List<Curve>>(curveLoops);
            var count = 0;
            while (timeout.IsNotNullOrEmpty())
            {
                var curvesByNestingLevel = new List<List<Curve>>();
                for (var i = 0; i < timeout.Count; i++)
                {
                    var curveList = timeout[i];
                    // IsInside(curveList2, curveList) asks whether curveList lies inside
                    // curveList2, so this keeps loops that no other remaining loop encloses.
                    if (!timeout.Where((_, i2) => i2 != i).Any(curveList2 => IsInside(curveList2, curveList)))
                        curvesByNestingLevel.Add(curveList);
                }

                if (!curvesByNestingLevel.IsNotNullOrEmpty())
                    throw new Exception(IoCContainer.MainResolve<ILocalizationService>().Translate2(MultiLangKey.exceptCantAnalyseHostText));
                var buf = curvesByNestingLevel.Select(curveList => count % 2 == 0 ? OrderCounterClockwise(curveList) : OrderClockwise(curveList));
                // Materialized here because buf is lazy, and the loops are removed from timeout
                // right after.
                var gfbuf = buf.Select(x => x.ToList()).ToList();

                gr.AddRange(gfbuf);
                curvesByNestingLevel.ForEach(curveList =>
                {
                    timeout.Remove(curveList);
                });

                count++;
            }

            return gr;
        }

        /// <summary>
        /// Tests whether loop 2 lies inside loop 1 in plan. Each tessellated point of loop 2 is
        /// flattened and tested against loop 1's flattened boundary, and the majority decides, with
        /// ties counting as inside. Example: 10 points with 5 inside returns true.
        /// </summary>
        public static bool IsInside(IList<Curve> curveLoop1, IList<Curve> curveLoop2)
        {
            var tessellatedPoints2 = curveLoop2.SelectMany(curve => curve.Tessellate()).Select(p => new XYZ(p.X, p.Y, 0));
            var curveList2 = curveLoop1.Select(FlatCurve)
                .Where(curve => curve != null).ToList();
            var results = tessellatedPoints2.Select(x => IsPointInsideBoundaries(x, curveList2));
            var trueCount = results.Count(x => x);
            var falseCount = results.Count(x => !x);
            return trueCount >= falseCount;
        }

        /// <summary>
        /// Casts a ray 1000 units along +X, or −X when reversed, and counts distinct hits. An odd
        /// count means the point is inside. Hits closer than 1e-3 are merged, so a ray through a
        /// vertex shared by two boundary curves is counted once. Boundaries more than 1000 away
        /// along the ray are not seen.
        /// </summary>
        public static bool IsPointInsideBoundaries(XYZ point, List<Curve> boundaryList,
            bool reversed = false)
        {
            var testLine = reversed ? Line.CreateBound(point, point + XYZ.BasisX.Negate() * 1000) : Line.CreateBound(point, point + XYZ.BasisX * 1000);
            var intersections = new List<XYZ>();
            foreach (var boundaryCurve in boundaryList)
            {
                var res = CurveIntersections.GetIntersectionPoints(testLine, boundaryCurve);
                if (!res.Any())
                {
                    continue;
                }

                foreach (var xyz in res)
                {
                    if (!intersections.Any(p => p.DistanceTo(xyz) < 1e-3))
                        intersections.Add(xyz);
                }
            }

            return intersections.Count % 2 != 0;
        }

        /// <summary>
        /// CurveLoop.Create needs the curves already chained end to start. Reversing each curve and
        /// also the order keeps the chain connected while flipping its direction about +Z.
        /// </summary>
        public static IEnumerable<Curve> OrderClockwise(IEnumerable<Curve> curveList)
        {
            var cLoop = CurveLoop.Create(curveList.ToList());
            if (!cLoop.IsCounterclockwise(XYZ.BasisZ)) return cLoop.ToList();
            return cLoop.Select(x => x.CreateReversed()).Reverse();
        }

        public static IEnumerable<Curve> OrderCounterClockwise(IEnumerable<Curve> curveList)
        {
            var cLoop = CurveLoop.Create(curveList.ToList());
            if (cLoop.IsCounterclockwise(XYZ.BasisZ)) return cLoop.ToList();
            return cLoop.Select(x => x.CreateReversed()).Reverse();
        }

        /// <summary>
        /// Needs at least one line or arc longer than 3.1 × minLength, and cuts the first such
        /// curve into thirds. The first loop starts with the last third, runs on through the
        /// following and then the earlier curves, and ends with the first third, so the middle
        /// third is left out. The second loop holds only that middle third.
        /// </summary>
        public static IList<CurveLoop> SplitCurveLoop(CurveLoop curveLoop, double minLength)
        {
            var curves = curveLoop.ToList();
            var targetCurve = curves.FirstOrDefault(curve => curve.Length > 3.1 * minLength);
            var curvesToAdd = ConvertToCurveByType(targetCurve);
            var targetIndex = curves.IndexOf(targetCurve);
            var newCurves = new List<Curve>();
            newCurves.Add(curvesToAdd[2]);
            // Same count pattern as in MakeSplitTesselated: Count − targetIndex − 1 curves after
            // the target. Taking these first and the earlier ones after them keeps the chain
            // continuous across the end of the list.
            newCurves.AddRange(curves.GetRange(targetIndex + 1, curves.Count - 1 - (targetIndex + 1) + 1));
            newCurves.AddRange(curves.GetRange(0, targetIndex));
            newCurves.Add(curvesToAdd[0]);

            return new List<CurveLoop>()
                {
                    CurveLoop.Create(newCurves),
                    CurveLoop.Create(new List<Curve>{curvesToAdd[1]})
                };
        }

        private static IList<Curve> ConvertToCurveByType(Curve curve)
        {
            if (curve is Line line)
                return ConvertToCurveByType(line);
            if (curve is Arc arc)
                return ConvertToCurveByType(arc);
            return null;
        }

        /// <summary>
        /// Samples the arc at normalized parameters 1/6 to 5/6, which with both ends makes seven
        /// points. Each third is rebuilt through points 2x and 2x+2, with 2x+1 as the point on the
        /// arc.
        /// </summary>
        private static IList<Curve> ConvertToCurveByType(Arc arc)
        {
            var xYZs = new List<XYZ> { arc.GetEndPoint(0) };
            var middles = Enumerable.Range(1, 5).Select(x => (double)x / 6).Select(x => arc.Evaluate(x, true)).ToList();
            xYZs.AddRange(middles);
            xYZs.Add(arc.GetEndPoint(1));

            return Enumerable.Range(0, 3)
                .Select(x => Arc.Create(xYZs[2 * x], xYZs[2 * (x + 1)], xYZs[2 * x + 1])).Cast<Curve>().ToList();
        }

        /// <summary>
        /// Example: a line of length 9 gives points at 0, 3, 6 and the exact end 9, and so three
        /// lines of length 3. Using GetEndPoint(1) for the last point avoids rounding drift.
        /// </summary>
        private static IList<Curve> ConvertToCurveByType(Line line)
        {
            var partLength = line.Length / 3;
            var startPoint = line.GetEndPoint(0);

            var points = Enumerable.Range(0, 3)
                .Select(x => startPoint + x * partLength * line.Direction.Normalize()).ToList();
            points.Add(line.GetEndPoint(1));

            var splittedLines = points.GetRange(0, points.Count - 1)
                .Select((start, i) => Line.CreateBound(start, points[i + 1])).Cast<Curve>().ToList();

            return splittedLines;
        }

        /// <summary>
        /// Builds a chain through the first curve without reversing anything. It walks forward by
        /// matching each end to a start within 1e-5, then backward from the first curve by matching
        /// each start to an end. The backward part is reversed and placed first. Curves that are
        /// not connected to the first curve are left out.
        /// </summary>
        public static IList<Curve> SortCurvesWithoutReversing(IList<Curve> curves)
        {
            if (!curves.Any())
            {
                return new List<Curve>();
            }

            var loop1 = new List<Curve>();
            var curEndPoint = curves.First();
            var includedCurveList = new List<Curve>();
            var currentCurve = curEndPoint;
            while (currentCurve != null)
            {
                includedCurveList.Add(currentCurve);
                loop1.Add(currentCurve);
                var curveEnd = currentCurve.GetEndPoint(1);
                currentCurve = curves.Except(loop1).FirstOrDefault(curve => curve.GetEndPoint(0).DistanceTo(curveEnd) < 1e-5);
            }

            var loop2 = new List<Curve>();
            currentCurve = curEndPoint;
            while (currentCurve != null)
            {
                var curveEnd = currentCurve.GetEndPoint(0);
                loop2.Add(currentCurve);
                currentCurve = curves.Except(loop1)
                    .FirstOrDefault(curve => curve.GetEndPoint(1).DistanceTo(curveEnd) < 1e-5);
            }

            // The backward walk starts with the first curve itself, which is already in loop1, so
            // it is removed here to avoid a duplicate.
            loop2 = loop2.Except(new[] { curEndPoint }).ToList();
            loop2.Reverse();
            return loop2.Concat(loop1).ToList();
        }

        /// <summary>
        /// Returns only the PolyLine objects at the top level of the element's geometry, read with
        /// default Options.
        /// </summary>
        public static IList<PolyLine> GetTopoBorders(Element topo)
        {
            return topo.get_Geometry(new Options()).Where(x => x is PolyLine).Cast<PolyLine>().ToList();
        }

        /// <summary>
        /// Returns the first Mesh at the top level of the element's geometry, or null if there is
        /// none.
        /// </summary>
        public static Mesh GetMesh(Element elem)
        {
            var geometryElement = elem.get_Geometry(new Options());
            return geometryElement.FirstOrDefault(x => x is Mesh) as Mesh;
        }

    }


}
