/*
 * Extracts meshes from Revit elements, builds flat curve loops from point lists, and compares or
 * relates closed loops in plan. Loops are compared by area, length, bounding-box centre, shared
 * points, or point-in-polygon tests. Most checks tessellate each curve into XYZ points and read
 * only X and Y, so a difference in elevation alone does not change their results. For each
 * predicate passed to Any, a small private state object is created per call to hold the other
 * loop's points, so nothing is carried from one call to the next. Tolerances come from
 * AppConfig.DefaultTolerance or from fixed literals in each method.
 */
namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.IFC;
using Clipper2Lib;
using g3;
using Face = Autodesk.Revit.DB.Face;

internal static partial class CurveLoopGeometry
{
	/// <summary>
	/// Returns null for a null or deleted element and for any element that is neither a topography
	/// surface nor a host object; topography is tested first and takes its mesh straight from its
	/// geometry.
	/// </summary>
	internal static Mesh GetMeshFromElement(Element element)
	{
		if (element == null || !element.IsValidObject)
		{
			return null;
		}
		TopographySurface topographySurface = element as TopographySurface;
		if (topographySurface != null)
		{
			return GetTopographyMesh(topographySurface);
		}
		HostObject hostObject = element as HostObject;
		if (hostObject != null)
		{
			return GetHostTopFaceMesh(hostObject);
		}
		return null;
	}

	/// <summary>
	/// Fine detail is requested so the returned geometry is the fullest tessellation available;
	/// only the first Mesh found is returned, and any other geometry objects are ignored.
	/// </summary>
	private static Mesh GetTopographyMesh(TopographySurface topography)
	{
		Options options = new Options
		{
			DetailLevel = ViewDetailLevel.Fine
		};
		GeometryElement geometryElement = topography.get_Geometry(options);
		if (geometryElement == null)
		{
			return null;
		}
		return geometryElement.OfType<Mesh>().FirstOrDefault();
	}

	/// <summary>
	/// Triangulates each top face, then feeds every triangle into a TessellatedShapeBuilder so that
	/// all the faces come back as one mesh instead of one mesh per face.
	/// </summary>
	private static Mesh GetHostTopFaceMesh(HostObject hostObject)
	{
		IList<Reference> topFaces = HostObjectUtils.GetTopFaces(hostObject);
		if (topFaces == null || topFaces.Count == 0)
		{
			return null;
		}
		TessellatedShapeBuilder tessellatedShapeBuilder = new TessellatedShapeBuilder();
		tessellatedShapeBuilder.Target = TessellatedShapeBuilderTarget.Mesh;
		tessellatedShapeBuilder.Fallback = TessellatedShapeBuilderFallback.Mesh;
		// The face set must be open before faces are added and closed before Build; changing this
		// order breaks the builder sequence.
		tessellatedShapeBuilder.OpenConnectedFaceSet(true);
		foreach (Reference reference in topFaces)
		{
			Face face = ((Element)hostObject).GetGeometryObjectFromReference(reference) as Face;
			if (!(face == null))
			{
				Mesh mesh = face.Triangulate();
				if (!(mesh == null))
				{
					int numTriangles = mesh.NumTriangles;
					for (int i = 0; i < numTriangles; i++)
					{
						MeshTriangle meshTriangle = mesh.get_Triangle(i);
						List<XYZ> list2 = new List<XYZ>
						{
							meshTriangle.get_Vertex(0),
							meshTriangle.get_Vertex(1),
							meshTriangle.get_Vertex(2)
						};
						TessellatedFace tessellatedFace = new TessellatedFace(list2, ElementId.InvalidElementId);
						// Triangles the builder rejects, such as degenerate ones, are skipped
						// silently, so the result can have fewer triangles than the face meshes.
						if (tessellatedShapeBuilder.DoesFaceHaveEnoughLoopsAndVertices(tessellatedFace))
						{
							tessellatedShapeBuilder.AddFace(tessellatedFace);
						}
					}
				}
			}
		}
		tessellatedShapeBuilder.CloseConnectedFaceSet();
		tessellatedShapeBuilder.Build();
		IList<GeometryObject> geometricalObjects = tessellatedShapeBuilder.GetBuildResult().GetGeometricalObjects();
		if (geometricalObjects == null)
		{
			return null;
		}
		return geometricalObjects.OfType<Mesh>().FirstOrDefault();
	}

	/// <summary>
	/// Returns an empty CurveLoop whenever fewer than three distinct points survive; callers can
	/// test for this with Any. Example: (0,0),(0,0),(1,0),(1,1),(0,0) drops the repeated (0,0),
	/// then drops the closing (0,0) because it matches the first point, which leaves three points
	/// and three lines.
	/// </summary>
	internal static CurveLoop BuildLoopFromPoints(List<XYZ> points, double elevation)
	{
		CurveLoop curveLoop = new CurveLoop();
		if (points.Count < 3)
		{
			return curveLoop;
		}
		List<XYZ> list = new List<XYZ>();
		if (CollectionChecks.HasItems(points))
		{
			// Every point is flattened to the given elevation, so input Z values are discarded.
			XYZ item = new XYZ(points[0].X, points[0].Y, elevation);
			list.Add(item);
			for (int i = 1; i < points.Count; i++)
			{
				XYZ xyz = new XYZ(points[i].X, points[i].Y, elevation);
				if (xyz.DistanceTo(list.Last<XYZ>()) > AppConfig.DefaultTolerance)
				{
					list.Add(xyz);
				}
			}
			// A closing point equal to the first is removed because the loop below already joins
			// the last point back to the first.
			if (list.Count > 1 && list.Last<XYZ>().DistanceTo(list.First<XYZ>()) < AppConfig.DefaultTolerance)
			{
				list.RemoveAt(list.Count - 1);
			}
		}
		if (list.Count < 3)
		{
			return curveLoop;
		}
		CurveLoop curveLoop2 = new CurveLoop();
		for (int j = 0; j < list.Count; j++)
		{
			XYZ xyz2 = list[j];
			// The modulo wraps the last point back to index 0, which closes the loop.
			XYZ xyz3 = list[(j + 1) % list.Count];
			if (!xyz2.IsAlmostEqualTo(xyz3))
			{
				curveLoop2.Append(Line.CreateBound(xyz2, xyz3));
			}
		}
		// The loop is used only if it closed and holds curves; otherwise the empty loop is
		// returned.
		if (!curveLoop2.IsOpen() && curveLoop2.Any<Curve>())
		{
			curveLoop = curveLoop2;
		}
		return curveLoop;
	}

	/// <summary>
	/// Three checks must all pass: area within 0.001, total length within 0.01, and bounding-box
	/// centres within 0.01. Start point and direction play no part.
	/// </summary>
	internal static bool AreLoopsEquivalent(CurveLoop first, CurveLoop second)
	{
		if (first == null || second == null)
		{
			return false;
		}
		double num = GetLoopArea(first);
		double num2 = GetLoopArea(second);
		if (Math.Abs(num - num2) > 0.001)
		{
			return false;
		}
		double exactLength = first.GetExactLength();
		double exactLength2 = second.GetExactLength();
		if (Math.Abs(exactLength - exactLength2) > 0.01)
		{
			return false;
		}
		XYZ xyz = GetLoopCenter(first);
		XYZ xyz2 = GetLoopCenter(second);
		return xyz.DistanceTo(xyz2) <= 0.01;
	}

	/// <summary>
	/// Returns the centre of the plan bounding box of the tessellated points at Z 0, which is not
	/// the centroid; an empty loop gives the origin.
	/// </summary>
	private static XYZ GetLoopCenter(CurveLoop loop)
	{
		IEnumerable<XYZ> enumerable = loop.SelectMany((Curve c) => c.Tessellate());
		if (!enumerable.Any<XYZ>())
		{
			return XYZ.Zero;
		}
		double num = enumerable.Min((XYZ p) => p.X);
		double num2 = enumerable.Max((XYZ p) => p.X);
		double num3 = enumerable.Min((XYZ p) => p.Y);
		double num4 = enumerable.Max((XYZ p) => p.Y);
		return new XYZ((num + num2) / 2.0, (num3 + num4) / 2.0, 0.0);
	}

	/// <summary>
	/// Returns true only when every tessellated point of first lies inside second or within
	/// tolerance of its boundary; a single point outside and off the boundary gives false. Null or
	/// empty loops give false.
	/// </summary>
	internal static bool AreLoopsSeparated(CurveLoop first, CurveLoop second)
	{
		OtherPointsState state = new OtherPointsState();
		if (first == null || second == null || !first.Any<Curve>() || !second.Any<Curve>())
		{
			return false;
		}
		state.OtherLoopPoints = second.SelectMany((Curve c) => c.Tessellate()).ToList<XYZ>();
		if (first.SelectMany((Curve c) => c.Tessellate()).ToList<XYZ>().Any(new Func<XYZ, bool>(state.ayl)))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Returns true only for a point strictly inside the polygon and farther than tolerance from
	/// every edge. A point on or near an edge gives false even when the crossing test would count
	/// it inside.
	/// </summary>
	internal static bool IsPointClearOfPolygon(List<XYZ> polygon, XYZ point, double tolerance)
	{
		if (polygon == null || polygon.Count < 3)
		{
			return false;
		}
		double x2 = point.X;
		double y = point.Y;
		int count = polygon.Count;
		for (int i = 0; i < count; i++)
		{
			XYZ xyz = polygon[i];
			XYZ xyz2 = polygon[(i + 1) % count];
			// Edges are checked first so that near-boundary points return before the crossing
			// test, whose result is unreliable on an edge.
			if (DistanceToSegment(x2, y, xyz.X, xyz.Y, xyz2.X, xyz2.Y) <= tolerance)
			{
				return false;
			}
		}
		bool flag = false;
		int num = count - 1;
		for (int j = 0; j < count; j++)
		{
			double x3 = polygon[j].X;
			double y2 = polygon[j].Y;
			double x4 = polygon[num].X;
			double y3 = polygon[num].Y;
			// Crossing-number test: an edge counts when it straddles the horizontal line through
			// the point and crosses it to the point's right. The straddle check ensures y3 differs
			// from y2, so the division is never by zero.
			if ((y2 > y) != (y3 > y) && x2 < (x4 - x3) * (y - y2) / (y3 - y2) + x3)
			{
				flag = !flag;
			}
			num = j;
		}
		return flag;
	}

	/// <summary>
	/// Returns false as soon as any tessellated point of first lies clearly inside second, so true
	/// means no point of first is inside second beyond the tolerance band.
	/// </summary>
	internal static bool AreLoopsApart(CurveLoop first, CurveLoop second)
	{
		ProbePointsState state = new ProbePointsState();
		if (first == null || second == null || !first.Any<Curve>() || !second.Any<Curve>())
		{
			return false;
		}
		state.ProbeLoopPoints = second.SelectMany((Curve c) => c.Tessellate()).ToList<XYZ>();
		if (first.SelectMany((Curve c) => c.Tessellate()).ToList<XYZ>().Any(new Func<XYZ, bool>(state.ayn)))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Requires SortCurveLoops to put both loops into one group of two. The first loop of that
	/// group must then match second in length to within 1e-9 and in start point, and every
	/// tessellated point of first must match one of second's points.
	/// </summary>
	public static bool IsSameLoopReversed(CurveLoop first, CurveLoop second)
	{
		ReferencePointsState state = new ReferencePointsState();
		if (first == null || second == null || !first.Any<Curve>() || !second.Any<Curve>())
		{
			return false;
		}
		IList<IList<CurveLoop>> list = ExporterIFCUtils.SortCurveLoops(new List<CurveLoop>
		{
			second,
			first
		});
		if (list.Count != 1 || list[0].Count != 2)
		{
			return false;
		}
		CurveLoop curveLoop = list[0][0];
		double exactLength = second.GetExactLength();
		double num = curveLoop.GetExactLength();
		if (Math.Abs(exactLength - num) > 1E-09)
		{
			return false;
		}
		XYZ endPoint = second.First<Curve>().GetEndPoint(0);
		XYZ endPoint2 = curveLoop.First<Curve>().GetEndPoint(0);
		if (!endPoint.IsAlmostEqualTo(endPoint2, 1E-09))
		{
			return false;
		}
		state.ReferencePoints = second.SelectMany((Curve c) => c.Tessellate()).ToList<XYZ>();
		if (first.SelectMany((Curve c) => c.Tessellate()).ToList<XYZ>().Any(new Func<XYZ, bool>(state.aws)))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Returns the area of the polygon made from the tessellated plan points. Points shared by the
	/// end of one curve and the start of the next appear twice, but a repeated consecutive vertex
	/// adds nothing to the shoelace sum. Any exception from g3 gives 0.
	/// </summary>
	internal static double GetLoopArea(CurveLoop loop)
	{
		if (loop == null || !loop.Any<Curve>())
		{
			return 0.0;
		}
		double result;
		try
		{
			IEnumerable<XYZ> xyzs = loop.SelectMany((Curve c) => c.Tessellate());
			IEnumerable<Vector2d> pts = from p in xyzs
			select new Vector2d(p.X, p.Y);
			result = new Polygon2d(pts).Area;
		}
		catch
		{
			result = 0.0;
		}
		return result;
	}

	/// <summary>
	/// With divisions 20, each curve gives its start point plus points at normalized parameters
	/// 1/21 up to 20/21. End points are left out because the next curve's start point covers them.
	/// </summary>
	private static List<XYZ> SampleLoopPoints(CurveLoop loop, int divisions)
	{
		List<XYZ> list = new List<XYZ>();
		foreach (Curve curve in loop)
		{
			list.Add(curve.GetEndPoint(0));
			for (int i = 1; i <= divisions; i++)
			{
				double parameter = i / (double)(divisions + 1);
				list.Add(curve.Evaluate(parameter, true));
			}
		}
		return list;
	}

	/// <summary>
	/// First tries the points of second against first shrunk by the default tolerance; only if some
	/// point falls inside that shrunk outline does it also test them against first's unshrunk
	/// tessellation. Returns false if the shrunk outline has fewer than three points.
	/// </summary>
	internal static bool DoLoopsIntersect(CurveLoop first, CurveLoop second)
	{
		SampledLoopState state = new SampledLoopState();
		double tolerance = AppConfig.DefaultTolerance;
		state.SampledLoopPoints = GetOffsetLoopPoints(first, tolerance);
		if (state.SampledLoopPoints == null || state.SampledLoopPoints.Count < 3)
		{
			return false;
		}
		List<XYZ> list = SampleLoopPoints(second, 20);
		bool flag = list.Any(new Func<XYZ, bool>(state.ayi));
		if (!flag)
		{
			return false;
		}
		state.SecondaryLoopPoints = (from c in first
		select c.Tessellate()).SelectMany((IList<XYZ> pts) => pts).ToList<XYZ>();
		bool flag2 = list.Any(new Func<XYZ, bool>(state.ayj));
		return flag && flag2;
	}

	/// <summary>
	/// Drops near-duplicate points, moves the plan points into Clipper PointD, offsets the path by
	/// minus the given distance, and returns the result at Z 0. Returns null when fewer than three
	/// points remain before or after the offset, or when any step throws.
	/// </summary>
	private static List<XYZ> GetOffsetLoopPoints(CurveLoop loop, double offset)
	{
		List<XYZ> result;
		try
		{
			IEnumerable<XYZ> list = loop.SelectMany((Curve c) => c.Tessellate());
			List<PointD> list2 = RevitGeometryExtensions.RemoveClosePoints(list, AppConfig.DefaultTolerance).Select((XYZ pt) => new PointD(pt.X, pt.Y)).ToList<PointD>();
			if (list2.Count < 3)
			{
				result = null;
			}
			else
			{
				PathD pathD = RevitGeometryExtensions.OffsetPath(new PathD(list2), -offset);
				result = ((pathD == null || pathD.Count < 3) ? null : pathD.Select((PointD pt) => new XYZ(pt.x, pt.y, 0.0)).ToList<XYZ>());
			}
		}
		catch
		{
			result = null;
		}
		return result;
	}

	/// <summary>
	/// Tests 21 samples per curve of inner against the tessellated outline of outer; one sample
	/// inside is enough to return true. Samples on the boundary may count either way.
	/// </summary>
	internal static bool AnyPointInsideLoop(CurveLoop outer, CurveLoop inner)
	{
		OuterPointsState state = new OuterPointsState();
		List<XYZ> list = SampleLoopPoints(inner, 20);
		state.OuterPoints = outer.SelectMany((Curve c) => c.Tessellate()).ToList<XYZ>();
		return list.Any(new Func<XYZ, bool>(state.awq));
	}

	/// <summary>
	/// Mirrors IsPointClearOfPolygon but treats a point within tolerance of any edge as a hit, so
	/// true means inside or on the boundary band.
	/// </summary>
	internal static bool IsPointNearPolygon(List<XYZ> polygon, XYZ point, double tolerance)
	{
		if (polygon == null || polygon.Count < 3)
		{
			return false;
		}
		double x2 = point.X;
		double y = point.Y;
		int count = polygon.Count;
		for (int i = 0; i < count; i++)
		{
			XYZ xyz = polygon[i];
			XYZ xyz2 = polygon[(i + 1) % count];
			if (DistanceToSegment(x2, y, xyz.X, xyz.Y, xyz2.X, xyz2.Y) <= tolerance)
			{
				return true;
			}
		}
		bool flag = false;
		int num = count - 1;
		for (int j = 0; j < count; j++)
		{
			double x3 = polygon[j].X;
			double y2 = polygon[j].Y;
			double x4 = polygon[num].X;
			double y3 = polygon[num].Y;
			if ((y2 > y) != (y3 > y) && x2 < (x4 - x3) * (y - y2) / (y3 - y2) + x3)
			{
				flag = !flag;
			}
			num = j;
		}
		return flag;
	}

	/// <summary>
	/// Projects the point onto the segment, clamps the parameter to [0,1], and measures to that
	/// closest point. Example: point (1,1) on segment (0,0)-(2,0) gives parameter 0.5 and distance
	/// 1, while (3,1) gives 1.5, clamped to 1, so the distance is √2. A segment shorter than 1e-9
	/// in both axes is treated as a single point.
	/// </summary>
	private static double DistanceToSegment(double px, double py, double ax, double ay, double bx, double by)
	{
		double x2 = bx - ax;
		double y2 = by - ay;
		if (Math.Abs(x2) < 1E-09 && Math.Abs(y2) < 1E-09)
		{
			return Math.Sqrt(Math.Pow(px - ax, 2.0) + Math.Pow(py - ay, 2.0));
		}
		double num = ((px - ax) * x2 + (py - ay) * y2) / (x2 * x2 + y2 * y2);
		if (num < 0.0)
		{
			num = 0.0;
		}
		else if (num > 1.0)
		{
			num = 1.0;
		}
		double num2 = ax + num * x2;
		double num3 = ay + num * y2;
		double num4 = px - num2;
		double num5 = py - num3;
		return Math.Sqrt(num4 * num4 + num5 * num5);
	}

	/// <summary>
	/// A bounding-box check rejects far points before the crossing test. The list must hold at
	/// least one point, because polygon[0] is read without a check. Example: with the square
	/// (0,0),(2,0),(2,2),(0,2) and the point (1,1), only the edge at x=2 crosses to the right, so
	/// the point counts as inside.
	/// </summary>
	internal static bool IsPointInPolygon(List<XYZ> polygon, XYZ point)
	{
		double num = polygon[0].X;
		double num2 = polygon[0].X;
		double num3 = polygon[0].Y;
		double num4 = polygon[0].Y;
		foreach (XYZ xyz in polygon)
		{
			if (xyz.X < num)
			{
				num = xyz.X;
			}
			if (xyz.X > num2)
			{
				num2 = xyz.X;
			}
			if (xyz.Y < num3)
			{
				num3 = xyz.Y;
			}
			if (xyz.Y > num4)
			{
				num4 = xyz.Y;
			}
		}
		if (point.X < num || point.X > num2 || point.Y < num3 || point.Y > num4)
		{
			return false;
		}
		bool flag = false;
		int count = polygon.Count;
		int num5 = 0;
		int num6 = count - 1;
		while (num5 < count)
		{
			if ((polygon[num5].Y > point.Y) != (polygon[num6].Y > point.Y) && point.X < (polygon[num6].X - polygon[num5].X) * (point.Y - polygon[num5].Y) / (polygon[num6].Y - polygon[num5].Y) + polygon[num5].X)
			{
				flag = !flag;
			}
			// num6 trails num5 by one, so each pass tests the edge from the previous vertex to the
			// current one, wrapping from the last vertex to the first.
			num6 = num5++;
		}
		return flag;
	}

	/// <summary>
	/// Endpoint matching ignores direction, so a curve and its reverse compare equal; curves with
	/// the same ends but different shapes also compare equal.
	/// </summary>
	internal static bool AreCurvesSameEnds(Curve first, Curve second)
	{
		if (first == null || second == null)
		{
			return false;
		}
		XYZ endPoint = first.GetEndPoint(0);
		XYZ endPoint2 = first.GetEndPoint(1);
		XYZ endPoint3 = second.GetEndPoint(0);
		XYZ endPoint4 = second.GetEndPoint(1);
		bool flag = endPoint.IsAlmostEqualTo(endPoint3) && endPoint2.IsAlmostEqualTo(endPoint4);
		bool flag2 = endPoint.IsAlmostEqualTo(endPoint4) && endPoint2.IsAlmostEqualTo(endPoint3);
		return flag || flag2;
	}

	/// <summary>
	/// Chains the curves greedily from the first one's end point, reversing any curve whose end
	/// meets the chain. It throws if no remaining curve continues the chain or if the chain does
	/// not return to its start. Lists with fewer than three curves are returned unchanged, without
	/// any check.
	/// </summary>
	internal static List<Curve> OrderCurvesConnected(IEnumerable<Curve> curves)
	{
		List<Curve> list = curves.ToList<Curve>();
		if (list.Count < 3)
		{
			return list;
		}
		List<Curve> list2 = new List<Curve>(list.Count);
		List<Curve> list3 = (from c in list
		select c).ToList<Curve>();
		Curve curve = list3.First<Curve>();
		list3.RemoveAt(0);
		list2.Add(curve);
		XyzComparer comparer = new XyzComparer();
		XYZ xyz = curve.GetEndPoint(1);
		while (list3.Count > 0)
		{
			bool flag = false;
			for (int i = 0; i < list3.Count; i++)
			{
				Curve curve2 = list3[i];
				XYZ endPoint = curve2.GetEndPoint(0);
				XYZ endPoint2 = curve2.GetEndPoint(1);
				if (comparer.Equals(xyz, endPoint))
				{
					list2.Add(curve2);
					xyz = endPoint2;
					list3.RemoveAt(i);
					flag = true;
					break;
				}
				if (comparer.Equals(xyz, endPoint2))
				{
					Curve curve3 = curve2.CreateReversed();
					list2.Add(curve3);
					xyz = curve3.GetEndPoint(1);
					list3.RemoveAt(i);
					flag = true;
					break;
				}
			}
			if (!flag)
			{
				throw new InvalidOperationException();
			}
		}
		if (!comparer.Equals(xyz, list2.First<Curve>().GetEndPoint(0)))
		{
			throw new InvalidOperationException();
		}
		return list2;
	}

	/// <summary>
	/// Two null loops count as equal. Otherwise the curve counts and lengths must match, and the
	/// thinned tessellated points, sorted by X then Y, must match pairwise; sorting makes start
	/// point and direction irrelevant.
	/// </summary>
	internal static bool AreLoopsSameGeometry(CurveLoop first, CurveLoop second)
	{
		if (first == null && second == null)
		{
			return true;
		}
		if (first == null || second == null)
		{
			return false;
		}
		if (first.Count<Curve>() != second.Count<Curve>())
		{
			return false;
		}
		double exactLength = first.GetExactLength();
		double exactLength2 = second.GetExactLength();
		if (Math.Abs(exactLength - exactLength2) > AppConfig.DefaultTolerance)
		{
			return false;
		}
		List<XYZ> list = RevitGeometryExtensions.RemoveClosePoints(first.SelectMany((Curve c) => c.Tessellate()), 0.0026).OrderBy((XYZ pt) => pt.X).ThenBy((XYZ pt) => pt.Y).ToList<XYZ>();
		List<XYZ> list2 = RevitGeometryExtensions.RemoveClosePoints(second.SelectMany((Curve c) => c.Tessellate()), 0.0026).OrderBy((XYZ pt) => pt.X).ThenBy((XYZ pt) => pt.Y).ToList<XYZ>();
		if (list.Count != list2.Count)
		{
			return false;
		}
		for (int num = 0; num < list.Count; num++)
		{
			if (!list[num].IsAlmostEqualTo(list2[num], AppConfig.DefaultTolerance))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// A null view asks for the element's model bounding box; the centre is returned at Z 0, or
	/// null when the element or its box is missing.
	/// </summary>
	internal static XYZ GetElementCenter(Document document, ElementId elementId)
	{
		Element element = document.GetElement(elementId);
		if (element == null)
		{
			return null;
		}
		BoundingBoxXYZ boundingBoxXYZ = element.get_BoundingBox(null);
		if (boundingBoxXYZ == null)
		{
			return null;
		}
		return new XYZ(((boundingBoxXYZ.Min + boundingBoxXYZ.Max) / 2.0).X, ((boundingBoxXYZ.Min + boundingBoxXYZ.Max) / 2.0).Y, 0.0);
	}

	/// <summary>
	/// Works like GetLoopCenter but on the node's outline, and returns null instead of the origin
	/// when no points are found.
	/// </summary>
	internal static XYZ GetTessellatedCenter(LoopNode node)
	{
		if (node == null || node.GetOutline() == null || !node.GetOutline().Any<Curve>())
		{
			return null;
		}
		double num = double.MaxValue;
		double num2 = double.MaxValue;
		double num3 = double.MinValue;
		double num4 = double.MinValue;
		bool flag = false;
		foreach (Curve curve in node.GetOutline())
		{
			foreach (XYZ xyz in curve.Tessellate())
			{
				if (xyz.X < num)
				{
					num = xyz.X;
				}
				if (xyz.Y < num2)
				{
					num2 = xyz.Y;
				}
				if (xyz.X > num3)
				{
					num3 = xyz.X;
				}
				if (xyz.Y > num4)
				{
					num4 = xyz.Y;
				}
				flag = true;
			}
		}
		if (!flag)
		{
			return null;
		}
		XYZ xyz2 = new XYZ(num, num2, 0.0);
		XYZ xyz3 = new XYZ(num3, num4, 0.0);
		return (xyz2 + xyz3) / 2.0;
	}

	/// <summary>
	/// True only for two Lines that are parallel or antiparallel within 1e-5 and where both ends of
	/// first lie within tolerance of second and project inside second's span, with 1e-5 slack at
	/// either end. The test is not symmetric: first must fit within second.
	/// </summary>
	internal static bool AreLinesCollinearOverlap(Curve first, Curve second)
	{
		Line line = first as Line;
		Line line2 = second as Line;
		if (line == null || line2 == null)
		{
			return false;
		}
		XYZ direction = line.Direction.Normalize();
		XYZ direction2 = line2.Direction.Normalize();
		if (Math.Abs(Math.Abs(direction.DotProduct(direction2)) - 1.0) > 1E-05)
		{
			return false;
		}
		XYZ endPoint = line.GetEndPoint(0);
		XYZ endPoint2 = line.GetEndPoint(1);
		if (line2.Distance(endPoint) > AppConfig.DefaultTolerance || line2.Distance(endPoint2) > AppConfig.DefaultTolerance)
		{
			return false;
		}
		double parameter = line2.Project(endPoint).Parameter;
		double parameter2 = line2.Project(endPoint2).Parameter;
		double num = line2.ComputeNormalizedParameter(parameter);
		double num2 = line2.ComputeNormalizedParameter(parameter2);
		double num3 = -1E-05;
		double num4 = 1.00001;
		bool flag = num >= num3 && num <= num4;
		bool flag2 = num2 >= num3 && num2 <= num4;
		return flag && flag2;
	}

	private sealed partial class OuterPointsState
	{
		/// <summary>
		/// Tessellated points of the outer loop, filled in before awq is used.
		/// </summary>
		public List<XYZ> OuterPoints;

		// A point inside the outer loop.
		public bool awq(XYZ p) => IsPointInPolygon(OuterPoints, p);
	}

	private sealed partial class ReferencePointsState
	{
		/// <summary>
		/// Tessellated points of second, used to match every point of first.
		/// </summary>
		public List<XYZ> ReferencePoints;

		// A point that is none of the reference loop's points.
		public bool aws(XYZ p) => !ReferencePoints.Any((XYZ r) => r.IsAlmostEqualTo(p));
	}

	private sealed partial class SampledLoopState
	{
		/// <summary>
		/// Plan outline of first after the negative offset, at Z 0.
		/// </summary>
		public List<XYZ> SampledLoopPoints;

		/// <summary>
		/// Unshrunk tessellation of first, set only after a sample falls inside the shrunk outline.
		/// </summary>
		public List<XYZ> SecondaryLoopPoints;

		// A point inside the shrunk loop.
		public bool ayi(XYZ p) => IsPointInPolygon(SampledLoopPoints, p);

		// A point inside the loop itself.
		public bool ayj(XYZ p) => IsPointInPolygon(SecondaryLoopPoints, p);
	}

	private sealed partial class OtherPointsState
	{
		/// <summary>
		/// Tessellated points of the loop that must contain all of first.
		/// </summary>
		public List<XYZ> OtherLoopPoints;

		// A point outside the other loop and off its boundary.
		public bool ayl(XYZ p) => !IsPointInPolygon(OtherLoopPoints, p) && !IsPointNearPolygon(OtherLoopPoints, p, AppConfig.DefaultTolerance);
	}

	private sealed partial class ProbePointsState
	{
		/// <summary>
		/// Tessellated points of second, which no point of first may be clearly inside.
		/// </summary>
		public List<XYZ> ProbeLoopPoints;

		// A point inside the probe loop, clear of its boundary.
		public bool ayn(XYZ p) => IsPointClearOfPolygon(ProbeLoopPoints, p, AppConfig.DefaultTolerance);
	}
}
