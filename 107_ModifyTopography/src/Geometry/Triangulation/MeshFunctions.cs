/*
 * Cuts and projects terrain triangle meshes held as g3 DMesh3, and converts between Revit and g3
 * geometry types. The two split methods sort each triangle by the signed distances of its vertices
 * to a plane. They intersect the crossing edges with the plane through
 * GetIntersectionWithLineAndPlane and order the points along the plane's horizontal direction; the
 * second method also breaks the points into polylines at gaps in the mesh. CreateDMesh and
 * CutByBoundaries drop triangles whose XY centroid finds nothing vertically in a source mesh or
 * solid, then build a compacted copy of the mesh. The conversion helpers keep vertex order, so
 * triangle indices stay valid from the Revit mesh to the DMesh3.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using g3;
using ModifyTopography.Common.Settings;
using ModifyTopography.Extensions;
using ModifyTopography.Geometry.Triangulation.Delaunay;
using Mesh = Autodesk.Revit.DB.Mesh;

namespace ModifyTopography.Geometry.Triangulation
{
	internal static class MeshFunctions
	{
		/// <summary>
		/// Returns only the points where triangle edges cross the plane, sorted along the plane,
		/// with no grouping into segments.
		/// </summary>
		public static List<Vector3d> SplitMeshByVerticalPlaneVertices(DMesh3 dMesh, Plane3d plane)
		{
			ConcurrentBag<Vector3d> intersectionPointsBag = new ConcurrentBag<Vector3d>();

			// Triangles are handled in parallel, each with its own local list; results go into a
			// ConcurrentBag, whose order is arbitrary, so the points are sorted afterwards.
			Parallel.For(0, dMesh.TriangleCount, i =>
			{
				Index3i meshTriangle = dMesh.GetTriangle(i);
				List<(double Distance, Vector3d Vertex)> data = new List<(double Distance, Vector3d Vertex)>();

				for (int k = 0; k < 3; k++)
				{
					Vector3d vertex = dMesh.GetTriVertex(i, k);
					// Normal * Constant is a point on the plane when the normal has unit length,
					// so the dot product below is the signed distance of the vertex from the
					// plane.
					Vector3d q = plane.Normal * plane.Constant;

					Vector3d w = vertex;
					w -= q;

					double distance = plane.Normal.Dot(w);
					data.Add((distance, vertex));
				}

				// A vertex exactly on the plane counts as the non-negative side. Triangles with
				// all three vertices on one side match neither branch and add nothing.
				if (data.Where(x => x.Distance >= 0).Count().Equals(1) &&
				    data.Where(x => x.Distance < 0).Count().Equals(2))
				{
					Vector3d firstPoint = data.First(x => x.Distance >= 0).Vertex;

					List<Vector3d> othersPoints = data
						.Where(x => x.Distance < 0)
						.Select(x => x.Vertex)
						.ToList();

					foreach (Vector3d point in othersPoints)
					{
						Vector3d d = point;
						d -= firstPoint;
						d.Normalize();

						// Both edges leave the lone vertex and end on the other side of the plane,
						// so each is crossed once and its direction is never parallel to the
						// plane.
						Vector3d intersection = GetIntersectionWithLineAndPlane(firstPoint, d, plane);

						intersectionPointsBag.Add(intersection);
					}
				}
				else if (data.Where(x => x.Distance >= 0).Count().Equals(2) &&
				         data.Where(x => x.Distance < 0).Count().Equals(1))
				{
					Vector3d invertedPoint = data.First(x => x.Distance < 0).Vertex;

					List<Vector3d> othersPoints = data
						.Where(x => x.Distance >= 0)
						.Select(x => x.Vertex)
						.ToList();

					foreach (Vector3d point in othersPoints)
					{
						Vector3d d = point;
						d -= invertedPoint;
						d.Normalize();

						Vector3d intersection = GetIntersectionWithLineAndPlane(invertedPoint, d, plane);

						intersectionPointsBag.Add(intersection);
					}
				}
			});

			List<Vector3d> intersectionPoints = intersectionPointsBag.ToList();

			intersectionPoints = intersectionPoints.DistinctXYZ();

			// The sort axis is Normal × Z, a horizontal direction lying in the plane; for normal
			// (1,0,0) it is (0,-1,0), so points are ordered by decreasing y. Project gives the
			// signed parameter along that line.
			Line3d directionLine = new Line3d(plane.Normal * plane.Constant, plane.Normal.Cross(new Vector3d(0, 0, 1)));
			intersectionPoints = intersectionPoints.OrderBy(x => directionLine.Project(x)).ToList();

			intersectionPoints = intersectionPoints.DistinctXYZ();

			return intersectionPoints;
		}

		/// <summary>
		/// Slices the mesh with the plane and returns one list of consecutive segments for each
		/// stretch where the cut stays on the mesh.
		/// </summary>
		public static List<List<Segment3d>> SplitMeshByVerticalPlane(DMesh3 dMesh, Plane3d plane)
		{
			int roundValue = 3;

			ConcurrentBag<Index3i> meshTrianglesBag = new ConcurrentBag<Index3i>();
			ConcurrentBag<Vector3d> intersectionPointsBag = new ConcurrentBag<Vector3d>();

			Parallel.For(0, dMesh.TriangleCount, i =>
			{
				Index3i meshTriangle = dMesh.GetTriangle(i);
				List<(double Distance, Vector3d Vertex)> data = new List<(double Distance, Vector3d Vertex)>();

				for (int k = 0; k < 3; k++)
				{
					Vector3d vertex = dMesh.GetTriVertex(i, k);
					Vector3d q = plane.Normal * plane.Constant;

					Vector3d w = vertex;
					w -= q;

					double distance = plane.Normal.Dot(w);
					data.Add((distance, vertex));
				}

				if (data.Where(x => x.Distance >= 0).Count().Equals(1) &&
				    data.Where(x => x.Distance < 0).Count().Equals(2))
				{
					Vector3d firstPoint = data.First(x => x.Distance >= 0).Vertex;

					List<Vector3d> othersPoints = data
						.Where(x => x.Distance < 0)
						.Select(x => x.Vertex)
						.ToList();

					foreach (Vector3d point in othersPoints)
					{
						Vector3d d = point;
						d -= firstPoint;
						d.Normalize();

						Vector3d intersection = GetIntersectionWithLineAndPlane(firstPoint, d, plane);

						intersectionPointsBag.Add(intersection);
					}

					// Only crossing triangles are kept; they are the ones later tested against the
					// midpoint between neighbouring cut points.
					meshTrianglesBag.Add(meshTriangle);
				}
				else if (data.Where(x => x.Distance >= 0).Count().Equals(2) &&
				         data.Where(x => x.Distance < 0).Count().Equals(1))
				{
					Vector3d invertedPoint = data.First(x => x.Distance < 0).Vertex;

					List<Vector3d> othersPoints = data
						.Where(x => x.Distance >= 0)
						.Select(x => x.Vertex)
						.ToList();

					foreach (Vector3d point in othersPoints)
					{
						Vector3d d = point;
						d -= invertedPoint;
						d.Normalize();

						Vector3d intersection = GetIntersectionWithLineAndPlane(invertedPoint, d, plane);

						intersectionPointsBag.Add(intersection);
					}

					meshTrianglesBag.Add(meshTriangle);
				}
			});

			List<Index3i> meshTriangles = meshTrianglesBag.ToList();

			// Near-duplicate points are merged by rounding each coordinate to 3 decimals and
			// keeping the first point in each group. Because the bag order is arbitrary, which of
			// the merged points survives can vary between runs.
			List<Vector3d> intersectionPoints =
				intersectionPointsBag
					.GroupBy(x => new
					{
						X = Math.Round(x.x, roundValue),
						Y = Math.Round(x.y, roundValue),
						Z = Math.Round(x.z, roundValue)
					})
					.Select(x => x.First())
					.ToList();

			Line3d directionLine = new Line3d(plane.Normal * plane.Constant, plane.Normal.Cross(new Vector3d(0, 0, 1)));
			intersectionPoints = intersectionPoints.OrderBy(x => directionLine.Project(x)).ToList();

			// One empty group is always present, so Last() is valid from the first iteration on.
			List<List<Vector3d>> groupedPoints = new List<List<Vector3d>> { new List<Vector3d>() };

			for (int i = 0; i < intersectionPoints.Count; i++)
			{
				// The final point has no successor to test, so it always closes the current group.
				if (i.Equals(intersectionPoints.Count - 1))
				{
					groupedPoints.Last().Add(intersectionPoints[i]);
					continue;
				}

				Vector3d nextPoint = intersectionPoints[i + 1];
				nextPoint -= intersectionPoints[i];

				// The midpoint is the current point plus half the gap along the unit direction;
				// from (0,0,z) to (4,0,z) it is (2,0,z).
				double distance = nextPoint.Length / 2;

				nextPoint.Normalize();

				Vector3d toNext = nextPoint * distance;
				Vector3d middlePoint = intersectionPoints[i];
				middlePoint += toNext;

				// The midpoint is checked in XY against the crossing triangles only. If it falls
				// inside none, the cut leaves the mesh there, through a hole or past an edge, so a
				// new group starts after the current point.
				bool isNotInMesh = !meshTriangles.Any(x => IsPointInsideTriangle(middlePoint, x, dMesh));

				if (isNotInMesh)
				{
					groupedPoints.Last().Add(intersectionPoints[i]);
					groupedPoints.Add(new List<Vector3d>());
				}
				else
					groupedPoints.Last().Add(intersectionPoints[i]);
			}

			List<List<Segment3d>> lineSegments = new List<List<Segment3d>>();

			foreach (List<Vector3d> vectors in groupedPoints)
			{
				// Points closer than ShortCurveTolerance to their successor are removed. i
				// advances only when the pair is long enough, so chains of close points collapse
				// one by one. At the last index the comparison wraps to the first point.
				for (int i = 0; i < vectors.Count;)
				{
					int nextIndex = i.Equals(vectors.Count - 1) ? 0 : i + 1;

					double length = ToXYZ(vectors[i]).DistanceTo(ToXYZ(vectors[nextIndex]));
					if (length >= GeometrySettings.ShortCurveTolerance)
					{
						i++;
						continue;
					}

					vectors.RemoveAt(nextIndex);
				}

				List<Segment3d> lines = new List<Segment3d>();

				// Consecutive points form the segments; the last point only closes the previous
				// segment.
				for (int i = 0; i < vectors.Count; i++)
				{
					if (i.Equals(vectors.Count - 1)) continue;

					// A pair whose segment construction throws is skipped, and the other segments
					// of the group are kept.
					try
					{
						Segment3d lineSegment = new Segment3d(vectors[i], vectors[i + 1]);
						lines.Add(lineSegment);
					}
					catch
					{
					}
				}

				// Groups left with no segment are dropped, so the result holds no empty lists.
				if (lines.Any())
					lineSegments.Add(lines);
			}

			return lineSegments;
		}

		/// <summary>
		/// Barycentric test in XY. For the triangle (0,0),(1,0),(0,1) and the point (0.25,0.25):
		/// dot00=1, dot01=0, dot02=0.25, dot11=1, dot12=0.25, so u=v=0.25 and u+v=0.5, which is
		/// inside.
		/// </summary>
		private static bool IsPointInsideTriangle(Vector3d point, Index3i meshTriangle, DMesh3 dMesh)
		{
			point = point.Flat(0);
			Vector3d firstPoint = dMesh.GetVertex(meshTriangle[0]).Flat(0);
			Vector3d secondPoint = dMesh.GetVertex(meshTriangle[1]).Flat(0);
			Vector3d thirdPoint = dMesh.GetVertex(meshTriangle[2]).Flat(0);

			//https://stackoverflow.com/questions/2049582/how-to-determine-if-a-point-is-in-a-2d-triangle

			var v0 = thirdPoint;
			v0 -= firstPoint;

			var v1 = secondPoint;
			v1 -= firstPoint;

			var v2 = point;
			v2 -= firstPoint;

			double dot00 = v0.Dot(v0);
			double dot01 = v0.Dot(v1);
			double dot02 = v0.Dot(v2);
			double dot11 = v1.Dot(v1);
			double dot12 = v1.Dot(v2);

			double invDenom = 1 / (dot00 * dot11 - dot01 * dot01);

			double u = (dot11 * dot02 - dot01 * dot12) * invDenom;
			double v = (dot00 * dot12 - dot01 * dot02) * invDenom;

			// The comparisons are inclusive, so points on an edge or at a vertex count as inside.
			bool result = u >= 0 && v >= 0 && u + v <= 1;

			return result;
		}

		/// <summary>
		/// Solves (point + k·direction − planePoint)·n = 0 for k. For the plane x=2 (normal
		/// (1,0,0), constant 2), point (0,0,0) and direction (1,0,0): k=2, result (2,0,0). A
		/// direction perpendicular to the normal makes the denominator zero.
		/// </summary>
		private static Vector3d GetIntersectionWithLineAndPlane(Vector3d point, Vector3d direction, Plane3d plane)
		{
			Vector3d d = plane.Normal * plane.Constant;

			Vector3d w = d;
			w -= point;

			double k = w.Dot(plane.Normal) / direction.Dot(plane.Normal);

			Vector3d u = k * direction;
			u += point;

			return u;
		}

		/// <summary>
		/// Vertex and triangle lists are copied in the Revit mesh's order, so Revit triangle
		/// indices refer to the same vertices in the DMesh3.
		/// </summary>
		public static DMesh3 CreateD3Mesh(this Mesh mesh)
		{
			IList<Vector3d> vertices = GetPoints(mesh);
			IList<Index3i> triangles = GetTriangles(mesh);

			DMesh3 dMesh = DMesh3Builder.Build<Vector3d, Index3i, Vector3d>(vertices, triangles);

			return dMesh;
		}

		private static IList<Vector3d> GetPoints(Mesh mesh)
		{
			IList<Vector3d> vertices = mesh.Vertices
				.Select(x => x.ToVector3d())
				.ToList();

			return vertices;
		}

		private static IList<Index3i> GetTriangles(Mesh mesh)
		{
			IList<Index3i> triangles = Enumerable.Range(0, mesh.NumTriangles)
				.Select(i => mesh.get_Triangle(i))
				.Select(x => x.ToIndex3i())
				.ToList();

			return triangles;
		}

		/// <summary>
		/// Revit returns unsigned vertex indices; they are cast to int for g3.
		/// </summary>
		public static Index3i ToIndex3i(this MeshTriangle meshTriangle)
		{
			List<uint> indexes = Enumerable.Range(0, 3)
				.Select(x => meshTriangle.get_Index(x))
				.ToList();

			Index3i index3I = new Index3i((int)indexes[0], (int)indexes[1], (int)indexes[2]);

			return index3I;
		}

		public static Vector3d ToVector3d(this XYZ point)
		{
			return new Vector3d(point.X, point.Y, point.Z);
		}

		public static XYZ ToXYZ(this Vector3d vector)
		{
			return new XYZ(vector.x, vector.y, vector.z);
		}

		public static Vector3d Flat(this Vector3d vector, double Z = 0)
		{
			return new Vector3d(vector.x, vector.y, Z);
		}

		/// <summary>
		/// Returns null instead of throwing when Revit refuses the line, for example when the end
		/// points are too close, so callers must check for null.
		/// </summary>
		public static Line ToLine(this Segment3d lineSegment)
		{
			try
			{
				Line line = Line.CreateBound(ToXYZ(lineSegment.P0), ToXYZ(lineSegment.P1));
				return line;
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Shoelace formula on x and y only; z is ignored. For (0,0),(2,0),(0,2): (0 + 2·2 + 0)/2 =
		/// 2.
		/// </summary>
		public static double CalculateTriangleArea(Vector3d p1, Vector3d p2, Vector3d p3)
		{
			return Math.Abs((p1.x * (p2.y - p3.y) + p2.x * (p3.y - p1.y) + p3.x * (p1.y - p2.y)) / 2.0);
		}

		public static bool IsPointInsideFlatTriangle(Vector3d point, Vector3d vertex1, Vector3d vertex2, Vector3d vertex3)
		{
			double triangleArea = CalculateTriangleArea(vertex1, vertex2, vertex3);
			double areaWithPoint1 = CalculateTriangleArea(point, vertex2, vertex3);
			double areaWithPoint3 = CalculateTriangleArea(vertex1, point, vertex3);
			double areaWithPoint2 = CalculateTriangleArea(vertex1, vertex2, point);
			double differenceBetweenTotalAndPartialAreas = Math.Abs(triangleArea - (areaWithPoint1 + areaWithPoint3 + areaWithPoint2));
			// Inside, the three sub-areas add up to the whole area; outside, their sum is larger.
			// The 0.001 tolerance is absolute, in squared model units.
			return differenceBetweenTotalAndPartialAreas < .001;
		}

		/// <summary>
		/// Finds the vertex nearest in plan and tests only the triangles that use it. The first of
		/// them that contains the point in XY gives a plane, which a downward vertical ray meets.
		/// Returns null when none of those triangles contains the point.
		/// </summary>
		public static XYZ VerticalProject(this Mesh mesh, XYZ searchPoint)
		{
			var nearestVertex = mesh.Vertices.OrderBy(x => x.Flat().DistanceTo(searchPoint.Flat())).FirstOrDefault();

			// PLINQ without AsOrdered keeps no order, so when the point lies on an edge shared by
			// two triangles, either one may be chosen.
			var points = Enumerable.Range(0, mesh.NumTriangles).AsParallel().Select(i => mesh.get_Triangle(i))
				.Select(x => Enumerable.Range(0, 3).Select(y => x.get_Vertex(y)).ToList())
				.Where(x => x.Any(vertex => vertex
					.IsAlmostEqualTo(nearestVertex)))
				.ToList();

			var pointsVector = points.Select(x => x.Select(vertex => vertex.ToVector3d()).ToList()).ToList();

			var triangleVector = new List<Vector3d>();
			foreach (var x in pointsVector)
			{
				bool isInside = IsPointInsideFlatTriangle(searchPoint.Flat().ToVector3d(),
					x[0].Flat(),
					x[1].Flat(),
					x[2].Flat());

				if (isInside)
				{
					triangleVector = x;
					break;
				}
			}

			XYZ result = null;

			if (triangleVector.Any())
			{
				Plane3d plane = new Plane3d(triangleVector[0], triangleVector[1], triangleVector[2]);
				// The ray starts at ExtremeElevation above the point and points straight down, so
				// the height of the search point has no effect.
				result = GetIntersectionWithLineAndPlane(searchPoint.Flat(EditingSettings.GridSettings.ExtremeElevation).ToVector3d(), new Vector3d(0, 0, -1), plane).ToXYZ();
			}

			return result;
		}

		/// <summary>
		/// Casts a vertical line through the solid and returns the highest point where the line is
		/// inside it, or null if there is none.
		/// </summary>
		public static XYZ VerticalProject(this Solid solid, XYZ searchPoint)
		{
			BoundingBoxXYZ boundingBox = solid.GetBoundingBox();

			// Extending the line one unit past the bounding box on each side keeps its ends clear
			// of the solid's top and bottom faces.
			double delta = 1;

			double zMin = boundingBox.Transform.OfPoint(boundingBox.Min).Z - delta;
			double zMax = boundingBox.Transform.OfPoint(boundingBox.Max).Z + delta;

			Line ray = Line.CreateBound(searchPoint.Flat(zMin), searchPoint.Flat(zMax));

			SolidCurveIntersection solidCurveIntersection = solid.IntersectWithCurve(
				ray,
				new SolidCurveIntersectionOptions()
				{
					ResultType = SolidCurveIntersectionMode.CurveSegmentsInside
				});

			List<XYZ> intersectionPoints = new List<XYZ>();

			foreach (Curve curve in solidCurveIntersection)
			{
				intersectionPoints.Add(curve.GetEndPoint(0));
				intersectionPoints.Add(curve.GetEndPoint(1));
			}

			// Segment end points are sorted by descending Z so that the first one is the topmost
			// surface point.
			intersectionPoints = intersectionPoints.OrderByDescending(x => x.Z).ToList();

			XYZ result = !intersectionPoints.Any() ? null : intersectionPoints.First();

			return result;
		}

		/// <summary>
		/// Builds a DMesh3 from the Delaunay triangles and points. When a valid source element is
		/// given, triangles over empty areas of that element are removed.
		/// </summary>
		public static DMesh3 CreateDMesh(this Delaunator delaunator, Element sourceElement = null)
		{
			List<Index3i> triangles = new List<Index3i>();

			foreach (AlignmentCreator.Geometry.Triangulation.Delaunay.Interfaces.ITriangle triangle in delaunator.GetTriangles())
			{
				List<int> points = delaunator.PointsOfTriangle(triangle.Index).ToList();
				triangles.Add(new Index3i(points[0], points[1], points[2]));
			}

			DMesh3 dMesh = DMesh3Builder.Build<Vector3d, Index3i, Vector3d>(delaunator.Points
				.Select(x => new Vector3d(x.X, x.Y, x.Z)), triangles);

			if (sourceElement?.IsValidObject is true)
			{
				GeometryObject sourceGeometryObject = null;
				if (sourceElement is TopographySurface topographySurface)
					sourceGeometryObject = topographySurface.GetMesh();
				else
				{
					IEnumerable<Solid> solids = sourceElement.get_Geometry(new Options()
					{
						ComputeReferences = true,
						IncludeNonVisibleObjects = true
					}).OfType<Solid>();

					// The largest solid by volume stands for the element. With no solids the
					// source is null, and RemoveTrianglesInHoles removes nothing.
					sourceGeometryObject = solids.OrderByDescending(x => x.Volume).FirstOrDefault();
				}

				RemoveTrianglesInHoles(dMesh, sourceGeometryObject);
				// The mesh is compacted after the removals, so its ids run without gaps.
				dMesh = new DMesh3(dMesh, true);
				dMesh.RebuildFromEdgeRefcounts();
			}

			return dMesh;
		}

		/// <summary>
		/// Marks every triangle whose centroid, looked at vertically, finds no source mesh triangle
		/// or solid, then removes the marked triangles. A source of any other type removes nothing.
		/// </summary>
		private static void RemoveTrianglesInHoles(DMesh3 dMesh, GeometryObject sourceGeometryObject)
		{
			List<int> indexesToRemove = new List<int>();

			foreach (int triangleIndex in dMesh.TriangleIndices())
			{
				List<XYZ> points = Enumerable.Range(0, 3)
					.Select(i => dMesh.GetTriVertex(triangleIndex, i).ToXYZ()).ToList();

				// The centroid takes only x and y; z is set to 0 because the tests below cast
				// vertical rays at that plan position.
				XYZ midPoint = new XYZ(
					points.Sum(x => x.X) / points.Count,
					points.Sum(x => x.Y) / points.Count, 0);

				if (sourceGeometryObject is Mesh sourceMesh)
				{
					DMeshAABBTree3 aabbTree = new DMeshAABBTree3(sourceMesh.CreateD3Mesh(), true);

					Ray3d rayAtPoint = new Ray3d(midPoint.Flat(EditingSettings.GridSettings.ExtremeElevation).ToVector3d(), new Vector3d(0, 0, -1));

					// A downward ray from ExtremeElevation that hits no source triangle means the
					// centroid lies in a hole or outside the source.
					if (aabbTree.FindNearestHitTriangle(rayAtPoint).Equals(DMesh3.InvalidID))
						indexesToRemove.Add(triangleIndex);
				}
				else if (sourceGeometryObject is Solid sourceSolid)
				{
					XYZ intersectionPoint = VerticalProject(sourceSolid, midPoint);

					if (intersectionPoint is null)
						indexesToRemove.Add(triangleIndex);
				}
			}

			// Removal waits until the loop ends so that the enumeration runs over an unchanged
			// mesh. Isolated vertices are removed as well, and manifoldness is not preserved.
			indexesToRemove.ForEach(x => dMesh.RemoveTriangle(x, true, false));
		}

		/// <summary>
		/// Keeps only the triangles whose centroid lies vertically within the boundary loops,
		/// tested against a one-unit-high extrusion of the loops.
		/// </summary>
		public static DMesh3 CutByBoundaries(DMesh3 dMesh, List<CurveLoop> curveLoops)
		{
			try
			{
				Solid solid = GeometryCreationUtilities.CreateExtrusionGeometry(curveLoops
						.Select(x => x.TranslateToZero())
						.ToList()
					,
					XYZ.BasisZ,
					1);

				List<int> indexesToRemove = new List<int>();

				foreach (int triangleIndex in dMesh.TriangleIndices())
				{
					List<XYZ> points = Enumerable.Range(0, 3)
						.Select(i => dMesh.GetTriVertex(triangleIndex, i).ToXYZ()).ToList();

					XYZ midPoint = new XYZ(
						points.Sum(x => x.X) / points.Count,
						points.Sum(x => x.Y) / points.Count, 0);

					XYZ intersectionPoint = VerticalProject(solid, midPoint);

					if (intersectionPoint is null)
						indexesToRemove.Add(triangleIndex);
				}

				indexesToRemove.ForEach(x => dMesh.RemoveTriangle(x, true, false));
				// The compacted copy renumbers the remaining vertices and triangles with no gaps.
				dMesh = new DMesh3(dMesh, true);
				dMesh.RebuildFromEdgeRefcounts();
				return dMesh;
			}
			catch
			{
				return dMesh;
			}
		}
	}
}
