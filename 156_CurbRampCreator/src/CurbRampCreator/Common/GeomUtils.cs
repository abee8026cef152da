/*
 * Static geometry helpers for a Revit add-in. They read a mesh from an element, create
 * generic-model DirectShape elements from curves or geometry, group loose curves into connected
 * loops, and order loops so that containing loops come before the loops they enclose. They also
 * test points against flattened boundaries, query curve intersections, set loop orientation about
 * +Z, and project a point onto the nearest boundary curve. SortByLoops relies on the private
 * SetRTree overloads to find nearby curves, while ReorderByNesting goes through IsInside,
 * FlatCurve, SetElevation, IsPointInsideBoundaries and GetIntersectionPoints. No state is kept
 * between calls.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace CurbRampCreator.Common
{
    public static class GeomUtils
	{
		/// <summary>
		/// The first mesh that is part of the element's geometry.
		/// </summary>
		/// <param name="elem">The element to retrieve the mesh from.</param>
		/// <returns></returns>
		public static Mesh GetMesh(Element elem)
		{
			// Only top-level geometry objects are checked with default Options, so a mesh nested
			// inside a GeometryInstance is not found; null is returned when no top-level object is
			// a Mesh.
			var mesh = elem.get_Geometry(new Options())
				.FirstOrDefault(go => go is Mesh)
				as Mesh;
			return mesh;
		}

		/// <summary>
		/// Create DirectShape from Curve
		/// </summary>
		/// <param name="doc"></param>
		/// <param name="curve"></param>
		/// <returns></returns>
		public static DirectShape CreateDirectShape(Document doc, Curve curve)
		{
            if (curve == null)
            {
                return null;
            }

            // Creating the DirectShape changes the document, so the caller must have a transaction
            // open; a null curve returns null before anything is created.
            var wireframeBuilder = new WireframeBuilder();
            // Shapes are placed in the generic model category.
            var directShapeCategoryId = new ElementId(BuiltInCategory.OST_GenericModel);
            wireframeBuilder.AddCurve(curve);

            var ds = DirectShape.CreateElement(doc, directShapeCategoryId);
            ds.SetShape(wireframeBuilder);
            return ds;
        }

        /// <summary>
        /// Create DirectShape from List of Geometry Objects
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="geometryObject"></param>
        /// <returns></returns>
        public static DirectShape CreateDirectShape(Document doc, GeometryObject geometryObject)
        {
            // The object is wrapped in a one-item list because SetShape takes a list of geometry
            // objects; unlike the curve overloads there is no null check here.
            var ds = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
            ds.SetShape(new List<GeometryObject>
            {
                geometryObject
            });
            return ds;
        }

        /// <summary>
        /// Create DirectShape from List of Curve
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="curveList"></param>
        /// <returns></returns>
        public static DirectShape CreateDirectShape(Document doc, List<Curve> curveList)
        {
            // When AnyAndNotNull fails for the list, no element is created and null is returned.
            if (!curveList.AnyAndNotNull())
            {
                return null;
            }

            var wireframeBuilder = new WireframeBuilder();
            var directShapeCategoryId = new ElementId(BuiltInCategory.OST_GenericModel);
            curveList.ForEach(curve => { wireframeBuilder.AddCurve(curve); });

            var ds = DirectShape.CreateElement(doc, directShapeCategoryId);
            ds.SetShape(wireframeBuilder);
            return ds;
        }

        /// <summary>
        /// Sort Curve List
        /// Each curve loop will be sorted
        /// </summary>
        /// <param name="curveList"></param>
        /// <returns></returns>
        public static List<List<Curve>> SortByLoops(List<Curve> curveList)
        {
            // Every curve is indexed by its padded 3D box, so each step only tests nearby curves
            // for a shared endpoint instead of scanning the whole list.
            var rTree = SetRTree(curveList);

            HashSet<Curve> sortedSet = new HashSet<Curve>();
            var result = new List<List<Curve>>();
            // The list must hold at least one curve, because its first curve seeds the first loop;
            // a single-curve list skips the while loop and returns one loop with that curve.
            Curve currentCurve = curveList[0];

            sortedSet.Add(currentCurve);
            var loop = new List<Curve>() { currentCurve };

            // Runs until every input curve has been placed in some loop; a loop is closed only
            // when no unplaced neighbour touches the current end.
            while (sortedSet.Count != curveList.Count)
            {
                // This box is the query region for the current curve; it is padded the same way as
                // the indexed boxes.
                var intersection = SetRTree(currentCurve);


                // Curves whose boxes intersect or lie inside the query box are merged, and curves
                // already placed are dropped.
                var result0 = rTree.Intersects(intersection);
                var result1 = rTree.Contains(intersection);
                var final = result0.Union(result1).Where(x => !sortedSet.Contains(x));

                // Curves are only joined end to start within 0.001 feet. The candidates come from
                // the box query among the curves not yet placed, so a closed loop ends and the next
                // loop starts; a curve whose padded box misses the current one is never considered.
                Curve nextCurve = final.ToList().FirstOrDefault(x => (currentCurve.GetEndPoint(1) - x.GetEndPoint(0)).GetLength() < 0.001);


                if (nextCurve != null)
                {
                    sortedSet.Add(nextCurve);
                    loop.Add(nextCurve);
                    currentCurve = nextCurve;
                }
                else
                {
                    // No unplaced candidate starts at the current end, so one that ends there is
                    // tried instead. It is added reversed, and the current curve becomes that
                    // reversed copy so the next step continues from its far end; for example, with
                    // the current end at (5,0,0), a curve (5,3,0)->(5,0,0) is added as
                    // (5,0,0)->(5,3,0).
                    nextCurve = final.ToList().FirstOrDefault(x => (currentCurve.GetEndPoint(1) - x.GetEndPoint(1)).GetLength() < 0.001);
                    if (nextCurve != null)
                    {
                        sortedSet.Add(nextCurve);
                        loop.Add(nextCurve.CreateReversed());
                        currentCurve = nextCurve.CreateReversed();
                    }
                    else
                    {
                        // The loop is copied before Clear so the stored loop is not emptied; the
                        // next loop is seeded with the first unplaced curve in input order.
                        result.Add(new List<Curve>(loop));
                        loop.Clear();
                        currentCurve = curveList.FirstOrDefault(a => !sortedSet.Contains(a));

                        if (currentCurve != null)
                        {
                            loop.Add(currentCurve);
                            sortedSet.Add(currentCurve);
                        }

                    }
                }



            }
            // The last loop is never closed inside the while loop, so it is added here.
            result.Add(loop);


            return result;
        }

        /// <summary>
        /// Builds the spatial index that maps each curve's padded box to the curve itself.
        /// </summary>
        private static RTree.RTree<Curve> SetRTree(List<Curve> a)
        {
            RTree.RTree<Curve> tree = new RTree.RTree<Curve>();

            foreach (var point in a)
            {
                RTree.Rectangle i = SetRTree(point);
                tree.Add(i, point);
            }
            return tree;
        }

        private static RTree.Rectangle SetRTree(Curve a)
        {
            // The box covers the tessellated points, padded by 0.1 on every axis and stored as
            // floats. A curve from (0,0,0) to (2,0,0) gives X from -0.1 to 2.1 and Y and Z from
            // -0.1 to 0.1, passed as min X, min Y, max X, max Y, min Z, max Z.
            IList<XYZ> point = a.Tessellate();
            double d = point.Min(x => x.X) - 0.1;
            double d2 = point.Max(x => x.X) + 0.1;
            double d3 = point.Min(x => x.Y) - 0.1;
            double d4 = point.Max(x => x.Y) + 0.1;
            double d5 = point.Min(x => x.Z) - 0.1;
            double d6 = point.Max(x => x.Z) + 0.1;
            RTree.Rectangle result = new RTree.Rectangle((float)d, (float)d3, (float)d2, (float)d4, (float)d5, (float)d6);
            return result;
        }



        /// <summary>
        /// Reorder Loops
        /// The outer loop is placed in front of the inner loop.
        /// </summary>
        /// <param name="document"></param>
        /// <param name="curveLoops"></param>
        /// <returns></returns>
        public static List<List<Curve>> ReorderByNesting(Document document, List<List<Curve>> curveLoops)
        {
            var newLoops = new List<List<Curve>>();
            // Loops are removed from a copy so the caller's list is left unchanged.
            var tempLoops = new List<List<Curve>>(curveLoops);
            while (tempLoops.AnyAndNotNull())
            {
                List<List<Curve>> sortList = new List<List<Curve>>();

                // In each pass, a loop is taken only when no loop after it in the remaining list
                // contains it. The last remaining loop has no later loop, so it is always taken
                // and every pass removes at least one. For [inner, outer], the first pass skips
                // inner and emits outer, and the second pass emits inner.
                for (int j = 0; j < tempLoops.Count; j++)
                {
                    var loop2 = tempLoops[j];
                    bool flag = tempLoops.Where((x, indexOuter) => indexOuter > j).Any(z => GeomUtils.IsInside(document, z, loop2));
                    if (!flag)
                    {
                        sortList.Add(loop2);
                    }
                }

                if (sortList.AnyAndNotNull())
                {
                    // Each taken loop is copied into a new list, so the result shares curves with
                    // the input but not list objects.
                    newLoops.AddRange(sortList.Select(x => x.AsEnumerable()).Select(x => x.ToList()).ToList());
                    sortList.ForEach(z => tempLoops.Remove(z));
                }
            }

            return newLoops;
        }

        /// <summary>
        /// Whether curveLoop2 is inside of curveLoop1
        /// </summary>
        /// <param name="document"></param>
        /// <param name="curveLoop1"></param>
        /// <param name="curveLoop2"></param>
        /// <returns></returns>
        public static bool IsInside(Document document, IList<Curve> curveLoop1, IList<Curve> curveLoop2)
        {
            // Both loops are flattened to Z = 0, so containment is judged in plan only. Each
            // tessellated point of curveLoop2 is ray-tested, and ties count as inside, which also
            // makes an empty curveLoop2 count as inside.
            var vertexList = curveLoop2.SelectMany(x => x.Tessellate()).Select(y => y.SetElevation());
            // Boundary curves that FlatCurve cannot rebuild come back as null and are left out of
            // the test.
            var boundaryList = curveLoop1.Select(x => x.FlatCurve()).Where(y => y != null).ToList();
            var inside = vertexList.Select(x => GeomUtils.IsPointInsideBoundaries(document, x, boundaryList, false));
            var inSideCount = inside.Count(x => x);
            var outSideCount = inside.Count(x => !x);
            return inSideCount >= outSideCount;
        }

        /// <summary>
        /// Flat Curve
        /// </summary>
        /// <param name="curve"></param>
        /// <returns></returns>
        public static Curve FlatCurve(this Curve curve)
        {
            try
            {
                // The curve is rebuilt as a Hermite spline through its tessellated points at Z =
                // 0; any exception while building it gives null.
                var vertexList = curve.Tessellate().Select(x => x.SetElevation()).ToList();
                return HermiteSpline.Create(vertexList, false);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Set Z = elevation
        /// </summary>
        /// <param name="point"></param>
        /// <param name="elevation"></param>
        /// <returns></returns>
        public static XYZ SetElevation(this XYZ point, double elevation = 0)
        {
            var newPoint = new XYZ(point.X, point.Y, elevation);
            return newPoint;
        }

        /// <summary>
        /// Whether a point is inside a boundary
        /// </summary>
        /// <param name="document"></param>
        /// <param name="point"></param>
        /// <param name="boundaryList"></param>
        /// <param name="reversed"></param>
        /// <returns></returns>
        public static bool IsPointInsideBoundaries(Document document, XYZ point, List<Curve> boundaryList, bool reversed = false)
        {
            // A 1000-unit ray is cast along +X, or along -X when reversed is true. Boundary
            // crossings farther away than this are not counted.
            var line = reversed ? Line.CreateBound(point, point + -XYZ.BasisX * 1000) : Line.CreateBound(point, point + XYZ.BasisX * 1000);
            var returnList = new List<XYZ>();
            foreach (var boundary in boundaryList)
            {
                var result = new List<XYZ>();
                result = GetIntersectionPoints(line, boundary);
                foreach (var item in result)
                {
                    // Hits closer than 0.001 to an earlier hit count once, so a ray through a
                    // vertex shared by two adjacent curves is not counted twice.
                    bool flag = !returnList.Any(x => item.IsAlmostEqualTo(x, 0.001));
                    if (flag)
                    {
                        returnList.Add(item);
                    }
                }
            }
            // Even-odd rule: with a point inside a rectangle, the ray crosses only the far edge,
            // which gives 1 (inside). With a point left of it, the ray crosses both edges, which
            // gives 2 (outside).
            return returnList.Count % 2 != 0;
        }

        internal static List<XYZ> GetIntersectionPoints(Curve driver, Curve driving)
        {
            List<XYZ> resultList = new List<XYZ>();
            IntersectionResultArray iResultArray = null;
            SetComparisonResult result = driver.Intersect(driving, out iResultArray);

            // Only Overlap, which Revit returns when curves cross at points, yields points here;
            // every other result gives an empty list.
            if (result == SetComparisonResult.Overlap)
            {
                if (iResultArray != null && iResultArray.Size > 0)
                {
                    resultList = iResultArray.Cast<IntersectionResult>().Select(x => x.XYZPoint).ToList();
                }
            }

            return resultList;
        }

        internal static List<XYZ> GetOverlapPoints(Curve driver, Curve driving)
        {
            List<XYZ> resultList = new List<XYZ>();
            IntersectionResultArray iResultArray = null;
            SetComparisonResult result = driver.Intersect(driving, out iResultArray);

            // Unlike GetIntersectionPoints, Subset and Superset results also return their
            // intersection points.
            switch (result)
            {
                case SetComparisonResult.Overlap:
                case SetComparisonResult.Subset:
                case SetComparisonResult.Superset:
                    if (iResultArray != null && iResultArray.Size > 0)
                    {
                        resultList = iResultArray.Cast<IntersectionResult>().Select(x => x.XYZPoint).ToList();
                    }
                    break;
                default:
                    break;
            }

            return resultList;
        }

        /// <summary>
        /// Only the Overlap, Subset and Superset results count as intersecting.
        /// </summary>
        internal static bool CurvesIntersect(Curve driver, Curve driving)
        {
            IntersectionResultArray iResultArray = null;
            SetComparisonResult result = driver.Intersect(driving, out iResultArray);

            switch (result)
            {
                case SetComparisonResult.Overlap:
                case SetComparisonResult.Subset:
                case SetComparisonResult.Superset:
                    return true;
                default:
                    return false;
            };
        }

        internal static bool CurvesPartiallyOverlap(Curve driver, Curve driving)
        {
            IntersectionResultArray iResultArray = null;
            SetComparisonResult result = driver.Intersect(driving, out iResultArray);

            // Any result other than the empty or Disjoint results counts as overlap, including
            // results not listed in CurvesIntersect.
            switch (result)
            {
                case SetComparisonResult.LeftEmpty:
                case SetComparisonResult.RightEmpty:
                case SetComparisonResult.BothEmpty:
                case SetComparisonResult.Disjoint:
                    return false;
                default:
                    break;
            }

            return true;
        }

        internal static XYZ GetIntersectionPoint(Curve driver, Curve driving)
        {
            XYZ result = null;
            IntersectionResultArray iResultArray = null;
            SetComparisonResult compareResult = driver.Intersect(driving, out iResultArray);
            // Returns only the first intersection point reported, or null when the curves do not
            // cross at points.
            if (compareResult == SetComparisonResult.Overlap)
            {
                if (iResultArray != null && iResultArray.Size > 0)
                {
                    result = iResultArray[0].XYZPoint;
                }
            }
            return result;
        }

        public static IEnumerable<Curve> OrderClockwise(this IEnumerable<Curve> curveList)
        {
            // CurveLoop.Create needs the curves to be contiguous and in order. A counterclockwise
            // loop is flipped by reversing each curve and then the sequence, so A->B, B->C, C->A
            // becomes A->C, C->B, B->A.
            CurveLoop curveLoop = CurveLoop.Create(curveList.ToList());
            return !curveLoop.IsCounterclockwise(XYZ.BasisZ)
                ? curveLoop.ToList()
                : curveLoop.Select(x => x.CreateReversed()).Reverse();
        }

        public static IEnumerable<Curve> OrderCounterClockwise(this IEnumerable<Curve> curveList)
        {
            // Mirrors OrderClockwise: the loop is kept when it is already counterclockwise about
            // +Z and flipped otherwise.
            CurveLoop curveLoop = CurveLoop.Create(curveList.ToList());
            return curveLoop.IsCounterclockwise(XYZ.BasisZ)
                ? curveLoop.ToList()
                : curveLoop.Select(x => x.CreateReversed()).Reverse();
        }

        /// <summary>
        /// Project a point onto the nearest boundary curve
        /// </summary>
        /// <param name="srcPoint">Point to start from</param>
        /// <param name="runningLength">Maximum distance to the boundary</param>
        /// <param name="allSketchCurves">Boundary curves</param>
        /// <returns></returns>
        public static XYZ ExtendPointsToBoundary(XYZ srcPoint, double runningLength, List<Curve> allSketchCurves)
        {
            XYZ sPoint = null;
            // The list must hold at least one curve. The point is moved to the Z of the first
            // curve's start so that projections are measured in the plane of the boundary.
            XYZ rPoint = new XYZ(srcPoint.X, srcPoint.Y, allSketchCurves.First().GetEndPoint(0).Z);

            XYZ targetPoint = XYZ.Zero;

            double dis = double.MaxValue;
            foreach (var item in allSketchCurves)
            {
                var interResult = item.Project(rPoint);
                // A zero distance means the point lies on that curve, so that curve is skipped,
                // and the nearest other curve wins.
                if (interResult.Distance > 0 && interResult.Distance < dis)
                {
                    dis = interResult.Distance;
                    targetPoint = interResult.XYZPoint;
                }
            }

            // A point is returned only when the nearest projection is farther than 0.0001 and
            // closer than runningLength. It keeps the source Z; otherwise null is returned.
            if (dis != double.MaxValue && dis > 0.0001 && dis < runningLength)
            {
                sPoint = new XYZ(targetPoint.X, targetPoint.Y, srcPoint.Z);
            }
            return sPoint;
        }
    }
}
