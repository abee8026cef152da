/*
 * Extension helpers for Revit and g3 geometry: plane projection, foot/millimetre conversion (304.8
 * mm per foot), flattening and vertical shifting of points, curves and loops, box-shaped solids,
 * curve sampling and subdivision, point de-duplication, and choosing a graphical view. Topography
 * boundaries are found by GetMesh taking the surface's mesh and GetTopographyBoundariesContours
 * splitting its triangles into edges, keeping edges that occur once and handing them to
 * SplitBoundaryEdgesToCurveLoops. The reference-point helpers resolve element ids through the
 * shared GlobalSettings.Document. The view helpers share two static lookups, a set of graphical
 * view types and an order dictionary built from it.
 */
using System;
using System.Linq;
using ModifyTopography.Common.Settings;
using ModifyTopography.Common.Entities;
using ModifyTopography.Geometry;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using g3;
using System.Numerics;
using Autodesk.Revit.UI;
using Plane = Autodesk.Revit.DB.Plane;

namespace ModifyTopography.Extensions
{
    public static class Extensions
    {

        /// <summary>
        /// Dot product of the plane normal with the vector from the plane origin: positive on the
        /// side the normal points to, negative on the other, zero on the plane.
        /// </summary>
        public static double SignedDistanceTo(Plane plane, XYZ point)
        {
            XYZ v = (point - plane.Origin);
            return plane.Normal.DotProduct(v);
        }

        /// <summary>
        /// Moves the point back along the normal by its signed distance; for the plane z = 0 with
        /// normal (0,0,1), point (1,2,5) gives d = 5 and result (1,2,0).
        /// </summary>
        public static XYZ ProjectOnto(this Plane plane, XYZ point)
        {
            double d = SignedDistanceTo(plane, point);
            XYZ point2 = point - d * plane.Normal;
            return point2;
        }

        /// <summary>
        /// Zero, positive numbers and NaN all give 1, since only a value strictly below zero passes
        /// the test.
        /// </summary>
        public static int GetSign(this double value)
        {
            return value < 0 ? -1 : 1;
        }

        /// <summary>
        /// Revit works in feet; 10 ft becomes 3048 mm, and MMtoFT reverses it.
        /// </summary>
        public static double FTtoMM(this double value)
        {
            return value * 304.8;
        }

        public static double MMtoFT(this double value)
        {
            return value / 304.8;
        }

        public static double ToRadians(this double degrees)
        {
            return degrees * Math.PI / 180;
        }

        public static double ToDegrees(this double radians)
        {
            return radians * (180 / Math.PI);
        }

        /// <summary>
        /// Returns a new UV with the same coordinates, so the copy can be used independently of the
        /// source object.
        /// </summary>
        public static UV Clone(this UV point)
        {
            return new UV(point.U, point.V);
        }

        public static XYZ Clone(this XYZ point)
        {
            return new XYZ(point.X, point.Y, point.Z);
        }

        public static Point CreatePoint(this XYZ point)
        {
            return Point.Create(point);
        }

        public static List<Point> CreatePoints(this List<XYZ> points)
        {
            return points.Select(x => Point.Create(x)).ToList();
        }

        public static List<XYZ> Copy(this List<XYZ> points)
        {
            return points.Select(x => new XYZ(x.X, x.Y, x.Z)).ToList();
        }

        /// <summary>
        /// Keeps X and Y and replaces Z with the given height, 0 by default.
        /// </summary>
        public static XYZ Flat(this XYZ point, double Z = 0)
        {
            return new XYZ(point.X, point.Y, Z);
        }

        public static List<XYZ> Flat(this List<XYZ> points, double Z = 0)
        {
            return points.Select(x => x.Flat(Z)).ToList();
        }

        /// <summary>
        /// Shifts by the negative Z of the start point only, so a sloped curve from z = 3 to z = 5
        /// ends up from z = 0 to z = 2.
        /// </summary>
        public static Curve TranslateToZero(this Curve curve)
        {
            return curve.CreateTransformed(Transform.CreateTranslation(XYZ.BasisZ * (-(curve.GetEndPoint(0)).Z)));
        }

        public static Curve TranslateToZ(this Curve curve, double Z = 0)
        {
            return curve.CreateTransformed(Transform.CreateTranslation(XYZ.BasisZ * (Z - (curve.GetEndPoint(0)).Z)));
        }

        /// <summary>
        /// The shift comes from the start point of the loop's first curve; the whole loop moves by
        /// that one amount, so its shape and slopes are kept.
        /// </summary>
        public static CurveLoop TranslateToZero(this CurveLoop curveLoop, double Z = 0)
        {
            return CurveLoop.CreateViaTransform(curveLoop, Transform.CreateTranslation(XYZ.BasisZ * (-(curveLoop.First().GetEndPoint(0)).Z)));
        }

        public static CurveLoop TranslateToZ(this CurveLoop curveLoop, double Z = 0)
        {
            return CurveLoop.CreateViaTransform(curveLoop, Transform.CreateTranslation(XYZ.BasisZ * (Z - (curveLoop.First().GetEndPoint(0)).Z)));
        }

        /// <summary>
        /// Changes the given box in place and returns that same instance; each side moves outward,
        /// so a dimension grows by twice its offset, and negative offsets shrink it.
        /// </summary>
        public static BoundingBoxXYZ SetOffsets(this BoundingBoxXYZ bbox, double offsetX = 0.0, double offsetY = 0.0, double offsetZ = 0.0)
        {
            bbox.Min = new XYZ(bbox.Min.X - offsetX, bbox.Min.Y - offsetY, bbox.Min.Z - offsetZ);
            bbox.Max = new XYZ(bbox.Max.X + offsetX, bbox.Max.Y + offsetY, bbox.Max.Z + offsetZ);
            return bbox;
        }

        /// <summary>
        /// The column count is taken from the first row, so an empty matrix throws at matrix[0] and
        /// every row must be at least as long as the first.
        /// </summary>
        public static List<List<T>> Transpose<T>(this List<List<T>> matrix)
        {
            var rowCount = matrix.Count;
            var collCount = matrix[0].Count;

            var transposedMatrix = new List<List<T>>();
            for (var i = 0; i < collCount; i++)
            {
                var transposedRow = new List<T>();
                for (int j = 0; j < rowCount; j++)
                    transposedRow.Add(matrix[j][i]);
                transposedMatrix.Add(transposedRow);
            }
            return transposedMatrix;
        }

        /// <summary>
        /// Builds the base rectangle at Min.Z in the box's local coordinates, extrudes it up by the
        /// box height, then applies bbox.Transform to place the solid in model coordinates.
        /// </summary>
        public static Solid CreateSolidByBoundingBox(this BoundingBoxXYZ bbox)
        {
            var min = new XYZ(bbox.Min.X, bbox.Min.Y, bbox.Min.Z);
            var xp = new XYZ(bbox.Max.X, bbox.Min.Y, bbox.Min.Z);
            var xyp = new XYZ(bbox.Max.X, bbox.Max.Y, bbox.Min.Z);
            var yp = new XYZ(bbox.Min.X, bbox.Max.Y, bbox.Min.Z);

            var line1 = Line.CreateBound(min, xp);
            var line2 = Line.CreateBound(xp, xyp);
            var line3 = Line.CreateBound(xyp, yp);
            var line4 = Line.CreateBound(yp, min);
            var height = bbox.Max.Z - bbox.Min.Z;

            var curves = new List<Curve>() { line1, line2, line3, line4 };

            //Down CurveLoop
            var curveLoop = CurveLoop.Create(curves);

            // A flat box would give a zero extrusion distance, so its height is replaced by 0.1
            // feet.
            if (height.Equals(0)) height = 0.1;

            var extrusionSolidgeom = GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop>() { curveLoop }, XYZ.BasisZ, height);
            var trSolidGeometry = SolidUtils.CreateTransformed(extrusionSolidgeom, bbox.Transform);
            return trSolidGeometry;
        }

        /// <summary>
        /// Lazily yields points along the curve; the parameter step is the parameter range divided
        /// by the number of steps that fit in the length, so spacing is even in parameter terms.
        /// </summary>
        public static IEnumerable<XYZ> Divide(this Curve curve, double step)
        {
            if (curve.Length > step)
            {
                var startParameter = curve.GetEndParameter(0);
                var endParameter = curve.GetEndParameter(1);
                // For a line of length 10 with parameters 0..10 and step 3 this is 3, giving 0, 3,
                // 6, 9; the sum then reaches 12, which differs from 10, so the end point is
                // yielded too.
                var parameterStep = (endParameter - startParameter) / (curve.Length / step);
                var parameterSum = startParameter;
                do
                {
                    // Evaluate is called with normalized = false, so parameterSum is a raw curve
                    // parameter.
                    yield return curve.Evaluate(parameterSum, false);
                    parameterSum += parameterStep;
                } while (parameterSum < endParameter);

                if (Math.Abs(parameterSum - endParameter) > 0.0001)
                {
                    yield return curve.GetEndPoint(1);
                }
            }
            else
            {
                // A curve no longer than the step yields just its two end points.
                yield return curve.GetEndPoint(0);
                yield return curve.GetEndPoint(1);
            }
        }

        public static Mesh GetMesh(this TopographySurface topographySurface)
        {
            // Reads geometry with default Options and returns the first Mesh found, or null when
            // there is none.
            return topographySurface.get_Geometry(new Options()).FirstOrDefault(x => x is Mesh) as Mesh;
        }

        /// <summary>
        /// Each triangle contributes its three edges (0-1, 1-2, 2-0) together with their vertex
        /// indices; edges produced by only one triangle form the surface's outer and inner
        /// boundaries.
        /// </summary>
        public static List<CurveLoop> GetTopographyBoundariesContours(this TopographySurface topographySurface)
        {
            var mesh = topographySurface.GetMesh();

            var triangleEdgesBag = new ConcurrentBag<TriangleEdge>();

            // Triangles are processed in parallel into a ConcurrentBag, so the order of collected
            // edges is not fixed.
            Parallel.For(0, mesh.NumTriangles, i =>
            {
                var triangle = mesh.get_Triangle(i);

                for (int j = 0; j < 3; j++)
                {
                    var endIndex = j.Equals(2) ? 0 : j + 1;

                    var start = triangle.get_Vertex(j);
                    var end = triangle.get_Vertex(endIndex);

                    var startI = triangle.get_Index(j);
                    var endI = triangle.get_Index(endIndex);

                    var edge = new TriangleEdge(start, end, startI, endI);
                    triangleEdgesBag.Add(edge);
                }
            });

            var boundaryTriangleEdges = triangleEdgesBag.ToList();

            // Grouping uses TriangleEdge's own equality; only groups of exactly one edge are kept
            // as boundary edges.
            var boundaryTriangleEdges1 = boundaryTriangleEdges.GroupBy(x => x).AsParallel()
                .Where(x => x.Count().Equals(1))
                .Select(x => x.Key)
                .ToList();

            var curveLoops = boundaryTriangleEdges1.SplitBoundaryEdgesToCurveLoops().ToList();
            return curveLoops;
        }

        /// <summary>
        /// Reduces the loop to the start point of each curve at height Z, drops points that lie
        /// within ShortCurveTolerance of the previous kept point, then joins the rest with straight
        /// lines closing back to the first, so arcs become chords.
        /// </summary>
        public static CurveLoop Project(this CurveLoop curveLoop, double Z = 0)
        {
            var xyzs = curveLoop.Select(x => x.GetEndPoint(0).Flat(Z)).ToList();

            int i = 0;
            // When a point is removed, i stays put, so the same point is compared with its new
            // neighbour; for A, B, C with B too close to A, B is removed and A is compared with C.
            while (i < xyzs.Count)
            {
                // The last point is compared with the first, so a closing point that repeats the
                // start is removed as well.
                var j = i.Equals(xyzs.Count - 1) ? 0 : i + 1;

                var Distanace = xyzs[i].DistanceTo(xyzs[j]);
                if (Distanace < GeometrySettings.ShortCurveTolerance)
                {
                    xyzs.RemoveAt(j);
                }
                else
                {
                    i++;
                }
            }

            var a = new CurveLoop();
            for (int j = 0; j < xyzs.Count; j++)
            {
                var endIndex = j.Equals(xyzs.Count - 1) ? 0 : j + 1;

                // A segment that Line.CreateBound or Append rejects is skipped, and the loop is
                // built from the remaining lines.
                try
                {
                    var line = Line.CreateBound(xyzs[j], xyzs[endIndex]);

                    a.Append(line);
                }
                catch { }
            }

            return a;
        }

        /// <summary>
        /// Applies the same flatten, merge and rebuild steps as the single-loop Project to each
        /// loop; the result has one loop per input loop, in the same order.
        /// </summary>
        public static List<CurveLoop> Project(this List<CurveLoop> curveLoops, double Z = 0)
        {
            var newCurveLoops = new List<CurveLoop>();
            foreach (var curveLoop in curveLoops)
            {
                var xyzs = curveLoop.Select(x => x.GetEndPoint(0).Flat(Z)).ToList();

                int i = 0;
                while (i < xyzs.Count)
                {
                    var j = i.Equals(xyzs.Count - 1) ? 0 : i + 1;

                    var Distanace = xyzs[i].DistanceTo(xyzs[j]);
                    if (Distanace < GeometrySettings.ShortCurveTolerance)
                    {
                        xyzs.RemoveAt(j);
                    }
                    else
                    {
                        i++;
                    }
                }

                var a = new CurveLoop();
                for (int j = 0; j < xyzs.Count; j++)
                {
                    var endIndex = j.Equals(xyzs.Count - 1) ? 0 : j + 1;

                    try
                    {
                        var line = Line.CreateBound(xyzs[j], xyzs[endIndex]);
                        a.Append(line);
                    }
                    catch { }
                }

                newCurveLoops.Add(a);
            }

            return newCurveLoops;
        }

        /// <summary>
        /// Math.Round with its default midpoint rule rounds halves to the even digit; the default
        /// keeps 3 decimal places.
        /// </summary>
        public static XYZ Round(this XYZ point, int count = 3)
        {
            return new XYZ(Math.Round(point.X, count), Math.Round(point.Y, count), Math.Round(point.Z, count));
        }

        public static double Round(this double source)
        {
            return Math.Round(source, 3);
        }

        public static double Round(this double source, int roundValue)
        {
            return Math.Round(source, roundValue);
        }

        /// <summary>
        /// Returns the height reached by moving from the point along slopeDirection far enough to
        /// cover a horizontal distance cat; the slope angle is the angle between the direction and
        /// its horizontal projection, rounded to 9 digits.
        /// </summary>
        public static double ExtrapolatePointHeight(this XYZ point, XYZ slopeDirection, double cat)
        {
            var distance = Math.Round(slopeDirection.AngleTo(slopeDirection.Flat(0)), 9);
            if (distance > 0)
            {
                // The angle is capped at 45 degrees, which limits the factor 1/cos to about 1.414.
                if (distance > Math.PI * 0.25) distance = Math.PI * 0.25;
                // For a unit direction at 30 degrees and cat = 10, the hypotenuse is 11.547 and Z
                // rises by 5.774.
                var hypotenuse = cat / Math.Cos(distance);
                var height = (point + hypotenuse * slopeDirection).Z;

                return height;
            }
            else
            {
                // A horizontal direction gives angle 0, so the point's own height is returned.
                return point.Z;
            } 
        }

        public static XYZ GetReferencePointPosition(this FamilyInstance familyInstance)
        {
            // Dependent ReferencePoint ids are resolved in GlobalSettings.Document, not in the
            // instance's own document, and ids that resolve to null are dropped.
            var referencePoints = familyInstance.GetDependentElements(new ElementClassFilter(typeof(ReferencePoint))).Select(x => GlobalSettings.Document.GetElement(x)).Where(x => x != null).Cast<ReferencePoint>().ToList();

            // First throws when no reference point has a bounding box; the returned position is a
            // new XYZ.
            var referencePoint = referencePoints.Where(x => x.get_BoundingBox(null) != null).First().Position.Clone();

            return referencePoint;
        }

        public static List<ReferencePoint> GetReferencePoints(this FamilyInstance familyInstance)
        {
            var referencePoints = familyInstance.GetDependentElements(new ElementClassFilter(typeof(ReferencePoint))).Select(x => GlobalSettings.Document.GetElement(x)).Where(x => x != null).Cast<ReferencePoint>().ToList();

            return referencePoints;
        }

        /// <summary>
        /// The loops of the toposolid's sketch (none for another element or without a sketch).
        /// </summary>
        public static List<CurveLoop> GetSketchProfile(this Element toposolid)
        {
            // Each CurveArray of the sketch profile becomes one CurveLoop, with its curves
            // appended in array order.
            var curveloops = new List<CurveLoop>();
            if (toposolid is Toposolid solid && solid.Document.GetElement(solid.SketchId) is Sketch sketch)
                foreach (CurveArray curves in sketch.Profile)
                {
                    var loop = new CurveLoop();
                    foreach (Curve curve in curves)
                        loop.Append(curve);
                    curveloops.Add(loop);
                }
            return curveloops;
        }

        /// <summary>
        /// Whether the toposolid's type has a layer of variable thickness.
        /// </summary>
        public static bool IsVariableMaterialExist(this Element toposolid)
        {
            var type = toposolid.Document.GetElement(toposolid.GetTypeId()) as HostObjAttributes;
            // A missing type or compound structure makes the lifted comparison false; otherwise
            // true only for a non-negative variable layer index.
            return type?.GetCompoundStructure()?.VariableLayerIndex >= 0;
        }

        /// <summary>
        /// Rotates the loop so the curve at startIndex comes first; with four curves and startIndex
        /// 1 the order is 1, 2, 3, 0. Indices past the end wrap around, while a negative startIndex
        /// gives a negative index.
        /// </summary>
        public static CurveLoop ShiftCurveLoopIndices(this CurveLoop curveLoop, int startIndex)
        {
            var newCurveIndices = new List<Curve>();
            var lists = curveLoop.ToList();
            for (int i = 0; i < lists.Count; i++)
            {
                var x = lists[(i + startIndex) % lists.Count];
                newCurveIndices.Add(x);
            }
            var newCurveLoop = CurveLoop.Create(newCurveIndices);

            return newCurveLoop;
        }

        /// <summary>
        /// Points whose coordinates match after rounding to roundValue digits form one group; from
        /// each group the one with the lowest Z is kept, and groups come out in order of first
        /// appearance.
        /// </summary>
        public static List<XYZ> DistinctXYZ(this IEnumerable<XYZ> points, int roundValue = 9) => points
    .GroupBy(x => new { X = Math.Round(x.X, roundValue), Y = Math.Round(x.Y, roundValue), Z = Math.Round(x.Z, roundValue) })
    .Select(x => x.OrderBy(p => p.Z)).Select(x => x.First()).ToList();

        public static List<XYZ> DistinctXYZ(this IList<XYZ> points, int roundValue = 9) => points
        .GroupBy(x => new { X = Math.Round(x.X, roundValue), Y = Math.Round(x.Y, roundValue), Z = Math.Round(x.Z, roundValue) })
        .Select(x => x.OrderBy(p => p.Z)).Select(x => x.First()).ToList();

        public static List<XYZ> DistinctXYZ(this List<XYZ> points, int roundValue = 9) => points
        .GroupBy(x => new { X = Math.Round(x.X, roundValue), Y = Math.Round(x.Y, roundValue), Z = Math.Round(x.Z, roundValue) })
        .Select(x => x.OrderBy(p => p.Z)).Select(x => x.First()).ToList();

        /// <summary>
        /// Same grouping as the XYZ overloads, applied to g3 vectors.
        /// </summary>
        public static List<Vector3d> DistinctXYZ(this List<Vector3d> points, int roundValue = 9) => points
        .GroupBy(x => new { X = Math.Round(x.x, roundValue), Y = Math.Round(x.y, roundValue), Z = Math.Round(x.z, roundValue) })
        .Select(x => x.OrderBy(p => p.z)).Select(x => x.First()).ToList();

        /// <summary>
        /// Groups by rounded X and Y only, keeping the lowest point of each group, so (1,1,5) and
        /// (1,1,2) reduce to (1,1,2).
        /// </summary>
        public static List<XYZ> DistinctXY(this List<XYZ> points, int roundValue = 9) => points
        .GroupBy(x => new { X = Math.Round(x.X, roundValue), Y = Math.Round(x.Y, roundValue) })
        .Select(x => x.OrderBy(p => p.Z)).Select(x => x.FirstOrDefault()).ToList();

        /// <summary>
        /// Works on a clone, so the input curve is unchanged; the parameter range grows by
        /// coefficient on each end, so 0..10 with 0.15 becomes -1.5..11.5.
        /// </summary>
        public static Curve IncreaseInPercentage(this Curve curve, double coefficient = 0.15)
        {
            var newCurve = curve.Clone();
            var endParameter = newCurve.GetEndParameter(1);
            var startParameter = newCurve.GetEndParameter(0);
            var Distance = endParameter - startParameter;

            var newStartParameter = newCurve.GetEndParameter(0) - Distance * coefficient;
            var newEndParameter = newCurve.GetEndParameter(1) + Distance * coefficient;

            // If MakeBound rejects the extended range, the clone is returned unextended.
            try
            {
                newCurve.MakeBound(newStartParameter, newEndParameter);
            }
            catch { }

            return newCurve;
        }

        /// <summary>
        /// Order-sensitive: lists match only with equal counts and each pair of points at the same
        /// index almost equal under IsAlmostEqualTo.
        /// </summary>
        public static bool IsEquals(this List<XYZ> list1, List<XYZ> list2)
        {
            if (!list1.Count.Equals(list2.Count)) return false;

            for (int i = 0; i < list1.Count; i++)
                if (!list1[i].IsAlmostEqualTo(list2[i])) return false;

            return true;
        }

        public static Vector2d To2d(this Vector3d vector) => new Vector2d(vector.x, vector.y);

        /// <summary>
        /// Unlike the XYZ DistinctXY, this keeps the first point met for each rounded X and Y, in
        /// input order.
        /// </summary>
        public static List<Vector3d> DistinctXY(this IEnumerable<Vector3d> points, int roundValue = 9)
        {
            var set = new HashSet<(double X, double Y)>();
            var res = new List<Vector3d>();

            foreach (var p in points)
            {
                var key = (Math.Round(p.x, roundValue), Math.Round(p.y, roundValue));
                if (set.Add(key)) res.Add(p);
            }

            return res;
        }

        public static List<Vector2d> DistinctXY(this IEnumerable<Vector2d> points, int roundValue = 9)
        {
            var set = new HashSet<(double X, double Y)>();
            var res = new List<Vector2d>();

            foreach (var p in points)
            {
                var key = (Math.Round(p.x, roundValue), Math.Round(p.y, roundValue));
                if (set.Add(key)) res.Add(p);
            }

            return res;
        }

        /// <summary>
        /// Samples count + 1 points at t = i / count from 0 to 1, where count is the whole number
        /// of steps in the arc length; arc length 10 with step 3 gives t = 0, 1/3, 2/3, 1.
        /// </summary>
        public static IEnumerable<Vector2d> Divide(this IParametricCurve2d curve, double step)
        {
            var res = new List<Vector2d>();
            // A null curve gives an empty list.
            if (curve is null) return res;

            if (curve.ArcLength > step)
            {
                var count = (int)(curve.ArcLength / step);

                for (var i = 0; i <= count; i++)
                {
                    var t = (double)i / count;
                    res.Add(curve.SampleT(t));
                }
            }
            else
            {
                res = new List<Vector2d>()
                {
                    curve.SampleT(0),
                    curve.SampleT(1)
                };
            }

            return res;
        }

        public static Vector3d ToVector3d(this Vector3 vector3) => new Vector3d(vector3.X, vector3.Y, vector3.Z);
        /// <summary>
        /// Casting to float keeps only about seven significant digits per coordinate.
        /// </summary>
        public static Vector3 ToVector3(this Vector3d vector3d) => new Vector3((float)vector3d.x, (float)vector3d.y, (float)vector3d.z);

        /// <summary>
        /// Signed angle from vector1 to vector2 in the XY plane, ignoring z, in the range -pi to
        /// pi; (1,0) to (0,1) gives cross 1, dot 0 and pi/2.
        /// </summary>
        public static double AngleBetween(this Vector3d vector1, Vector3d vector2)
        {
            var cross = (vector1.x * vector2.y) - (vector2.x * vector1.y);
            var dot = (vector1.x * vector2.x) + (vector1.y * vector2.y);
            return Math.Atan2(cross, dot);
        }

        /// <summary>
        /// Inserts points every step along each segment from its start, stopping before the segment
        /// end; a segment of length 10 with step 3 gets 3, 6, 9, one of length 9 gets 3 and 6,
        /// since 9 falls within epsilon of the end.
        /// </summary>
        public static DCurve3 SubdivideByStep(this DCurve3 curve, double step, double epsilon = 1e-9)
        {
            try
            {
                // A non-positive step returns a copy of the curve unchanged.
                if (step <= 0) return new DCurve3(curve);

                int originalCount = curve.Vertices.Count();
                int Polylines = curve.SegmentCount;

                var newVertices = new List<Vector3d>(originalCount);
                var vertices = curve.Vertices.ToList();

                newVertices.Add(vertices.FirstOrDefault());

                for (int i = 0; i < Polylines; i++)
                {
                    var p0 = vertices[i];
                    // The modulo makes the last segment of a closed curve run back to the first
                    // vertex.
                    var p1 = vertices[(i + 1) % originalCount];

                    var delta = p1 - p0;
                    double L = delta.Length;

                    if (L > epsilon)
                    {
                        var dir = delta / L;
                        int maxAdd = (int)Math.Floor(L / step);
                        for (int j = 1; j <= maxAdd; j++)
                        {
                            double s = j * step;
                            // Prevents an inserted point from landing on or next to p1, which is
                            // added separately.
                            if (s >= L - epsilon) break;
                            newVertices.Add(p0 + dir * s);
                        }
                    }

                    // For a closed curve the last segment ends at the first vertex, already added
                    // at the start, so it is not added again.
                    bool isWrapStart = curve.Closed && i == Polylines - 1;
                    if (!isWrapStart) newVertices.Add(p1);
                }

                return new DCurve3(newVertices, curve.Closed, false);
            }
            catch (Exception)
            {
                return curve;
            }
        }

        // view types treated as graphical, in order of preference
        private static readonly HashSet<ViewType> _graphicalViewTypes = new HashSet<ViewType>()
        {
            ViewType.ThreeD, ViewType.FloorPlan, ViewType.Section, ViewType.CeilingPlan,
            ViewType.AreaPlan, ViewType.Elevation, ViewType.Legend, ViewType.DraftingView,
            ViewType.EngineeringPlan, ViewType.Detail, ViewType.Walkthrough
        };

        /// <summary>
        /// Maps each view type to its position when enumerating the set; static fields are
        /// initialised in textual order, so the set exists when this runs.
        /// </summary>
        private static readonly Dictionary<ViewType, int> _viewsOrder = _graphicalViewTypes
                                                        .Select((t, i) => new { t, i })
                                                        .ToDictionary(x => x.t, x => x.i);

        // valid, not a template, and of a graphical view type
        public static bool IsGraphicalView(this View view)
        {
            // A null or invalid view and a view template both count as not graphical.
            if (view?.IsValidObject != true || view.IsTemplate) return false;

            if (view.IsTemplate) return false;

            // check by ViewType 
            return _graphicalViewTypes.Contains(view.ViewType);
        }

        /// <summary>
        /// Returns null when uidoc is null or invalid, or when no graphical view is found.
        /// </summary>
        public static View GetGraphicalView(this UIDocument uidoc)
        {
            if (uidoc?.IsValidObject != true) return null;

            // first open view that is graphical
            var activeUiView = uidoc.GetOpenUIViews()
                                  .Select(x => uidoc.Document.GetElement(x.ViewId) as View)
                                  .Where(x => x.IsGraphicalView())
                                  ?.FirstOrDefault();

            if (activeUiView != null) return activeUiView;

            // otherwise the preferred graphical view of the document
            return new FilteredElementCollector(uidoc.Document)
                   .OfClass(typeof(View))
                   .Cast<View>()
                   .Where(x => x.IsGraphicalView())
                   .OrderBy(x => _viewsOrder.TryGetValue(x.ViewType, out int ord) ? ord : int.MaxValue)
                   .FirstOrDefault();
        }

        /// <summary>
        /// Changes the active view only when there is no active graphical view or it fails
        /// IsGraphicalView; any exception while switching is swallowed and the active view is left
        /// as it was.
        /// </summary>
        public static void SetGraphicalView(this UIDocument uidoc)
        {
            try
            {
                if (uidoc?.IsValidObject != true) return;

                // switch to a graphical view if the active one is not
                if (uidoc?.ActiveGraphicalView?.IsGraphicalView() != true)
                    uidoc.ActiveView = uidoc.GetGraphicalView();
            }
            catch (Exception)
            {
            }
        }
    }
}
