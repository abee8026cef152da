/*
 * Revit geometry helpers for floors and topography surfaces. A selection filter admits only Floor
 * and TopographySurface elements. Static methods take top faces or surface meshes, triangulate
 * them and split the triangles into TriangleEdge records. Further helpers build bounding boxes,
 * box solids and floor sketch profiles from that geometry, and each helper's output fits the next
 * one's input (faces to meshes, meshes to edges, edges to curves). No state is kept between calls;
 * the private holder classes only carry one value into a lambda.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI.Selection;
internal sealed class FloorSelection {
	public FloorSelection() {
	}
	/// <summary>
	/// Type checks in AllowElement decide what can be picked, and AllowReference returning false
	/// rejects reference picks such as faces or edges, so only whole elements are selected.
	/// </summary>
	public sealed class FloorTopographyFilter : ISelectionFilter {
		public bool AllowElement(Element element) {
			bool isAllowed = element is Floor || element is TopographySurface;
			bool result = isAllowed;
			return result;
		}
		public bool AllowReference(Reference reference, XYZ position) {
			return false;
		}
	}
}
internal sealed class GeometryHelpers {
	public GeometryHelpers() {
	}
	/// <summary>
	/// The element is cast to HostObject, so an element of another kind throws. Each top-face
	/// reference is resolved on that same element and cast to Face.
	/// </summary>
	public static List<Face> GetTopFaces(Element element) {
		ElementHolder holder = new ElementHolder();
		holder.Target = element;
		List<Face> faces = HostObjectUtils.GetTopFaces((HostObject)holder.Target).Select((Reference reference) => holder.Target.GetGeometryObjectFromReference(reference)).Cast<Face>().ToList();
		List<Face> result = faces;
		return result;
	}
	/// <summary>
	/// The double is handed to Face.Triangulate as its level-of-detail argument, which Revit reads
	/// in the 0 to 1 range.
	/// </summary>
	public static List<Mesh> MeshFacesWithOffset(List<Face> faces, double offset) {
		OffsetHolder holder = new OffsetHolder();
		holder.Offset = offset;
		List<Mesh> meshes = faces.Select((Face face) => face.Triangulate(holder.Offset)).ToList();
		List<Mesh> result = meshes;
		return result;
	}
	public static List<Mesh> GetMeshFaces(List<Face> faces) {
		List<Mesh> meshes = faces.Select((Face face) => face.Triangulate()).ToList();
		List<Mesh> result = meshes;
		return result;
	}
	/// <summary>
	/// IncludeNonVisibleObjects is set so hidden meshes are also returned. Any geometry object that
	/// is not a Mesh is dropped.
	/// </summary>
	public static List<Mesh> GetSurfaceMeshes(TopographySurface surface) {
		GeometryElement geometry = surface.get_Geometry(new Options {
			IncludeNonVisibleObjects = true
		});
		List<Mesh> meshes = geometry.Where((GeometryObject geometryObject) => geometryObject is Mesh).Cast<Mesh>().ToList();
		List<Mesh> result = meshes;
		return result;
	}
	public static List<MeshTriangle> GetMeshTriangles(List<Mesh> meshes) {
		List<MeshTriangle> triangles = new List<MeshTriangle>();
		MeshTriangle triangle;
		foreach (Mesh mesh in meshes) {
			for (int index = 0; index < mesh.NumTriangles; index++) {
				triangle = mesh.get_Triangle(index);
				triangles.Add(triangle);
			}
		}
		return triangles;
	}
	/// <summary>
	/// The triangleId counter runs on across meshes, so ids are unique in the whole result. For
	/// example, meshes with 3 and 2 triangles give ids 0 to 4.
	/// </summary>
	public static List<TriangleRecord> BuildTriangleInfos(List<Mesh> meshes) {
		MeshTriangle triangle;
		List<TriangleRecord> records = new List<TriangleRecord>();
		int triangleId = 0;
		TriangleRecord record;
		int nextVertex;
		TriangleEdge edge;
		foreach (Mesh mesh in meshes) {
			for (int triangleIndex = 0; triangleIndex < mesh.NumTriangles; triangleIndex++) {
				triangle = mesh.get_Triangle(triangleIndex);
				record = new TriangleRecord(triangleId, triangle, new List<TriangleEdge>());
				for (int vertex = 0; vertex < 3; vertex++) {
					// Wraps the last vertex back to the first: 0→1, 1→2, 2→0. Each triangle
					// therefore yields three edges that close its outline.
					nextVertex = vertex == 2 ? 0 : vertex + 1;
					edge = new TriangleEdge(triangle.get_Vertex(vertex), triangle.get_Vertex(nextVertex), triangle.get_Index(vertex), triangle.get_Index(nextVertex), triangle, triangleId);
					record.Edges.Add(edge);
				}
				records.Add(record);
				triangleId++;
			}
		}
		return records;
	}
	/// <summary>
	/// Produces the same edges and triangle ids as BuildTriangleInfos, but as one flat list without
	/// per-triangle records.
	/// </summary>
	public static List<TriangleEdge> BuildTriangleEdges(List<Mesh> meshes) {
		MeshTriangle triangle;
		List<TriangleEdge> edges = new List<TriangleEdge>();
		int triangleId = 0;
		int nextVertex;
		XYZ startPoint, endPoint;
		uint startIndex, endIndex;
		TriangleEdge edge;
		foreach (Mesh mesh in meshes) {
			for (int triangleIndex = 0; triangleIndex < mesh.NumTriangles; triangleIndex++) {
				triangle = mesh.get_Triangle(triangleIndex);
				for (int vertex = 0; vertex < 3; vertex++) {
					nextVertex = vertex == 2 ? 0 : vertex + 1;
					startPoint = triangle.get_Vertex(vertex);
					endPoint = triangle.get_Vertex(nextVertex);
					startIndex = triangle.get_Index(vertex);
					endIndex = triangle.get_Index(nextVertex);
					edge = new TriangleEdge(startPoint, endPoint, startIndex, endIndex, triangle, triangleId);
					edges.Add(edge);
				}
				triangleId++;
			}
		}
		return edges;
	}
	public static List<TriangleEdge> GetDistinctEdges(List<Mesh> meshes) {
		List<TriangleEdge> edges = BuildTriangleEdges(meshes);
		// Groups edges by TriangleEdge equality and keeps one representative of each group that
		// has more than one member. Edges used by a single triangle, such as those on the mesh
		// border, are dropped. Because AsParallel runs without AsOrdered, the output order is not
		// guaranteed.
		List<TriangleEdge> sharedEdges = edges.GroupBy((TriangleEdge edge) => edge).AsParallel().Where((IGrouping<TriangleEdge, TriangleEdge> group) => group.Count() > 1).Select((IGrouping<TriangleEdge, TriangleEdge> group) => group.First()).ToList();
		List<TriangleEdge> result = sharedEdges;
		return result;
	}
	/// <summary>
	/// Changes the box passed in and returns that same instance, so the caller's box is altered.
	/// </summary>
	public static BoundingBoxXYZ InflateBoundingBox(BoundingBoxXYZ box, double offsetX, double offsetY, double offsetZ) {
		box.Min = new XYZ(box.Min.X - offsetX, box.Min.Y - offsetY, box.Min.Z - offsetZ);
		box.Max = new XYZ(box.Max.X + offsetX, box.Max.Y + offsetY, box.Max.Z + offsetZ);
		BoundingBoxXYZ result = box;
		return result;
	}
	/// <summary>
	/// Draws a rectangle at min.Z from min through (minX,maxY), (maxX,maxY) and (maxX,minY), then
	/// extrudes it up along Z.
	/// </summary>
	public static Solid CreateBoxSolid(BoundingBoxXYZ box) {
		XYZ min = box.Min;
		XYZ max = box.Max;
		double height = Math.Abs(max.Z - min.Z);
		XYZ corner1, corner2, corner3;
		Line side1, side2, side3, side4;
		List<Curve> curves;
		CurveLoop loop;
		Solid solid;
		// A height under 0.01 is raised to 0.01 so the extrusion has some depth. For example, Z
		// from 5 to 5.004 gives a height of 0.01.
		bool isTooFlat = height < 0.01;
		if (isTooFlat) {
			height = 0.01;
		}
		corner1 = new XYZ(min.X, max.Y, min.Z);
		corner2 = new XYZ(max.X, max.Y, min.Z);
		corner3 = new XYZ(max.X, min.Y, min.Z);
		side1 = Line.CreateBound(min, corner1);
		side2 = Line.CreateBound(corner1, corner2);
		side3 = Line.CreateBound(corner2, corner3);
		side4 = Line.CreateBound(corner3, min);
		curves = new List<Curve> {
			side1,
			side2,
			side3,
			side4
		};
		loop = CurveLoop.Create(curves);
		solid = GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> {
			loop
		}, XYZ.BasisZ, height);
		Solid result = solid;
		return result;
	}
	/// <summary>
	/// Every closed loop's vertices are reached through the start point of each curve. An empty
	/// face list leaves no points, and Min then throws.
	/// </summary>
	public static BoundingBoxXYZ GetFacesBoundingBox(List<Face> faces) {
		List<List<CurveLoop>> faceLoops = faces.Select((Face face) => face.GetEdgesAsCurveLoops().ToList()).ToList();
		List<XYZ> points = new List<XYZ>();
		double minZ, maxZ;
		BoundingBoxXYZ box;
		double minX, minY, maxX, maxY;
		List<XYZ> startPoints;
		foreach (List<CurveLoop> loops in faceLoops) {
			foreach (CurveLoop loop in loops) {
				startPoints = loop.Select((Curve curve) => curve.GetEndPoint(0)).ToList();
				points.AddRange(startPoints);
			}
		}
		minX = points.Min((XYZ point) => point.X);
		minY = points.Min((XYZ point) => point.Y);
		minZ = points.Min((XYZ point) => point.Z);
		// X and Y maxima get 0.01 of padding, and Z is padded only when its span is below 0.01.
		// For example, Z values all at 2 give minZ 2 and maxZ 2.01.
		maxX = points.Max((XYZ point) => point.X) + 0.01;
		maxY = points.Max((XYZ point) => point.Y) + 0.01;
		maxZ = points.Max((XYZ point) => point.Z);
		{
			bool isTooFlat = Math.Abs(maxZ - minZ) < 0.01;
			if (isTooFlat) {
				maxZ = minZ + 0.01;
			}
			box = new BoundingBoxXYZ();
			box.Min = new XYZ(minX, minY, minZ);
			box.Max = new XYZ(maxX, maxY, maxZ);
			{
				BoundingBoxXYZ result = box;
				return result;
			}
		}
	}
	public static List<CurveLoop> GetFloorProfile(Floor floor) {
		FloorHolder holder = new FloorHolder();
		holder.floor = floor;
		List<CurveLoop> loops;
		Sketch floorSketch;
		CurveLoop loop;
		ElementClassFilter sketchFilter = new ElementClassFilter(typeof(Sketch), false);
		ElementClassFilter floorFilter = new ElementClassFilter(typeof(Floor), false);
		// Collects the Sketch elements that depend on the floor. The loop below keeps a sketch
		// whose own dependent floors include this floor's id.
		List<Sketch> sketches = holder.floor.GetDependentElements(sketchFilter).Select((ElementId id) => (Sketch)holder.floor.Document.GetElement(id)).ToList();
		floorSketch = null;
		List<ElementId> dependentIds;
		bool isOwnFloor;
		foreach (Sketch sketch in sketches) {
			dependentIds = sketch.GetDependentElements(floorFilter).ToList();
			foreach (ElementId dependentId in dependentIds) {
				isOwnFloor = dependentId.Equals(holder.floor.Id);
				if (isOwnFloor) {
					floorSketch = sketch;
					// This break leaves only the inner loop, so a later matching sketch would
					// replace an earlier one.
					break;
				}
			}
		}
		loops = new List<CurveLoop>();
		{
			bool hasSketch = floorSketch != null;
			// With no matching sketch the result is an empty list. Each CurveArray of the sketch
			// profile becomes one CurveLoop, and empty loops are filtered out.
			if (hasSketch) {
				foreach (CurveArray profileCurves in floorSketch.Profile) {
					loop = new CurveLoop();
					foreach (Curve curve in profileCurves) {
						loop.Append(curve);
					}
					loops.Add(loop);
				}
			}
			loops = loops.Where((CurveLoop profileLoop) => profileLoop.Count() > 0).ToList();
			{
				List<CurveLoop> result = loops;
				return result;
			}
		}
	}
	public static List<CurveLoop> MoveLoopsToElevation(List<CurveLoop> loops, double elevation) {
		TransformHolder holder = new TransformHolder();
		// The current elevation is taken from the start point of the first curve in the first
		// loop, and all loops are shifted by the same amount. For example, a start Z of 3 and a
		// target of 10 moves everything up by 7. An empty list throws here.
		double currentElevation = loops.First().ToList().First().GetEndPoint(0).Z;
		double shift = elevation - currentElevation;
		holder.Translation = Transform.CreateTranslation(XYZ.BasisZ * shift);
		loops = loops.Select((CurveLoop loop) => CurveLoop.CreateViaTransform(loop, holder.Translation)).ToList();
		List<CurveLoop> result = loops;
		return result;
	}
	public static List<Curve> CreateEdgeCurves(List<TriangleEdge> edges) {
		List<Curve> curves = new List<Curve>();
		for (int index = 0; index < edges.Count; index++) {
			double length = edges[index].StartPoint.DistanceTo(edges[index].EndPoint);
			// Edges shorter than the application's ShortCurveTolerance are skipped, since
			// Line.CreateBound rejects curves that short.
			bool isLongEnough = length >= RevitContext.RevitApplication.ShortCurveTolerance;
			Curve curve;
			if (isLongEnough) {
				curve = Line.CreateBound(edges[index].StartPoint, edges[index].EndPoint);
				curves.Add(curve);
			}
		}
		List<Curve> result = curves;
		return result;
	}
	/// <summary>
	/// These holders only carry one captured value into a lambda.
	/// </summary>
	private sealed class ElementHolder {
		public Element Target;
	}
	private sealed class OffsetHolder {
		public double Offset;
	}
	private sealed class TransformHolder {
		public Transform Translation;
	}
	private sealed class FloorHolder {
		public Floor floor;
	}
}
