/*
 * Derives extra crease segments for a topography element and writes them back. WriteContours runs
 * a pipeline in four steps. First, FindCandidateLines builds R-trees over the element's vertices,
 * the builder's source curves and the slab-shape crease lines, then walks from each vertex along
 * each crease through it to the nearest aligned vertex. FilterByBoundaries then keeps segments
 * lying within one boundary loop, and FilterByElevation drops segments by computed elevation. The
 * remaining segments go to ApplyLines and builder.AppendLines. Each step returns early when
 * nothing remains, and the document field must be set before crease lookup and boundary creation
 * read it.
 */
using System.Collections.Generic;
using System.Linq;
using RTree;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class CreaseLineBuilder : IContourWriter
{
	private readonly ISpatialIndexer spatialIndexer;

	private readonly IPointCollectionWriter pointWriter;

	private readonly IFaceCalculator faceCalculator;

	/// <summary>
	/// WriteContours assigns this first; GetCreaseLines and CreateBoundary read it afterwards.
	/// </summary>
	private Autodesk.Revit.DB.Document document;

	public CreaseLineBuilder(ISpatialIndexer spatialIndexer, IPointCollectionWriter pointWriter, IFaceCalculator faceCalculator)
	{
		this.spatialIndexer = spatialIndexer;
		this.pointWriter = pointWriter;
		this.faceCalculator = faceCalculator;
	}

	public void WriteContours(Autodesk.Revit.DB.Document document, TopographyBuilder builder, ITopographyElement element, IList<Autodesk.Revit.DB.Curve> boundaryCurves)
	{
		SetDocument(document);
		IList<Autodesk.Revit.DB.Line> candidates = FindCandidateLines(builder, element);
		if (!candidates.Any())
		{
			return;
		}
		IList<Autodesk.Revit.DB.Line> insideLines = FilterByBoundaries(candidates, boundaryCurves);
		if (!insideLines.Any())
		{
			return;
		}
		IList<Autodesk.Revit.DB.Line> elevatedLines = FilterByElevation(insideLines, element);
		if (!elevatedLines.Any())
		{
			return;
		}
		ApplyLines(elevatedLines, element);
		// AppendLines runs even when ApplyLines did nothing because the element is not a
		// ToposolidSlabEditor.
		builder.AppendLines(elevatedLines);
	}

	private IList<Autodesk.Revit.DB.Line> FilterByElevation(IList<Autodesk.Revit.DB.Line> lines, ITopographyElement element)
	{
		IList<Autodesk.Revit.DB.Face> faces = element.GetFaces();
		// Each line is represented by its first tessellated point.
		List<Autodesk.Revit.DB.XYZ> startPoints = lines.Select((Autodesk.Revit.DB.Line p) => p.Tessellate()[0]).ToList();
		IList<double?> elevations = GetElevations(startPoints, faces);
		// A line stays if its own elevation or the next line's is not 0.0, and a null elevation
		// also counts as not 0.0 because the lifted comparison is true. For example, elevations
		// [0, 0, 2] drop index 0 and keep indexes 1 and 2. The last line depends only on its own
		// value.
		return (from s in lines.Where((Autodesk.Revit.DB.Line _, int idx) => elevations[idx] != 0.0 || (idx + 1 < elevations.Count && elevations[idx + 1] != 0.0))
			select s).ToList();
	}

	private IList<double?> GetElevations(List<Autodesk.Revit.DB.XYZ> points, IList<Autodesk.Revit.DB.Face> faces)
	{
		// The faces call comes first and its result is ignored. The points call then runs on the
		// same calculator instance, which stays usable for later calls.
		faceCalculator.ComputeElevations(faces);
		return faceCalculator.ComputeElevations(points);
	}

	private IList<Autodesk.Revit.DB.Line> FilterByBoundaries(IList<Autodesk.Revit.DB.Line> lines, IList<Autodesk.Revit.DB.Curve> boundaryCurves)
	{
		// No boundary curves means no clipping, so every candidate is returned.
		if (!boundaryCurves.Any())
		{
			return lines.ToList();
		}
		// Each curve group from OrderCurves2 becomes one Boundary built on the current document.
		List<Boundary> boundaries = (from c in UltimateTopographyEditTool.Tools.GeomUtils.OrderCurves2(boundaryCurves)
			select CreateBoundary(c)).ToList();
		pointWriter.AddPoints(boundaries);
		// Only boundaries whose Value is still null after AddPoints are kept, and their indexes
		// are rebuilt before any point-in-region test.
		List<Boundary> validBoundaries = (from p in boundaries
			where p.Value == null
			select p).ToList();
		foreach (Boundary item in validBoundaries)
		{
			item.RebuildIndexes();
		}
		// If no boundary is kept, clipping is skipped and all lines pass.
		if (CollectionHelper.IsNullOrEmpty(validBoundaries))
		{
			return lines.ToList();
		}
		// One Z, taken from the first kept boundary's first sketch curve, is used for every test,
		// so all boundaries are tested at that height.
		double z = validBoundaries[0].GetSketchCurves()[0].Curve.Tessellate()[0].Z;
		return lines.Where((Autodesk.Revit.DB.Line c) => IsInsideSingleBoundary(c, validBoundaries, z)).ToList();
	}

	private bool IsInsideSingleBoundary(Autodesk.Revit.DB.Line line, List<Boundary> boundaries, double elevation)
	{
		// Both endpoints and the midpoint are moved to the boundary height before testing.
		Autodesk.Revit.DB.XYZ[] points = new Autodesk.Revit.DB.XYZ[3]
		{
			line.GetEndPoint(0),
			line.GetEndPoint(1),
			(line.GetEndPoint(0) + line.GetEndPoint(1)) * 0.5
		}.Select((Autodesk.Revit.DB.XYZ p) => WithZ(p, elevation)).ToArray();
		Boundary common = null;
		foreach (Autodesk.Revit.DB.XYZ point in points)
		{
			// The first boundary in list order that contains the point is taken. If the endpoints
			// land in one loop and the midpoint in another, the line is rejected, so a segment
			// spanning two loops fails.
			Boundary containing = (from c in boundaries
				where c.IsPointInRegion(point)
				select c).FirstOrDefault();
			if (containing == null)
			{
				return false;
			}
			if (common == null)
			{
				common = containing;
			}
			else if ((object)containing != common)
			{
				return false;
			}
		}
		return true;
	}

	private Autodesk.Revit.DB.XYZ WithZ(Autodesk.Revit.DB.XYZ point, double z)
	{
		return new Autodesk.Revit.DB.XYZ(point.X, point.Y, z);
	}

	private Boundary CreateBoundary(IList<Autodesk.Revit.DB.Curve> curves)
	{
		List<UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthStructureNS.SketchCurve> sketchCurves = curves.Select((Autodesk.Revit.DB.Curve p) => new UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthStructureNS.SketchCurve(p)).ToList();
		return new Boundary(document, sketchCurves);
	}

	/// <summary>
	/// Lines are applied with cutting only when the element is a ToposolidSlabEditor; any other
	/// element is left untouched here.
	/// </summary>
	private void ApplyLines(IList<Autodesk.Revit.DB.Line> lines, ITopographyElement element)
	{
		(element as ToposolidSlabEditor)?.ApplyLinesWithCut(lines, true);
	}

	private IList<Autodesk.Revit.DB.Line> FindCandidateLines(TopographyBuilder builder, ITopographyElement element)
	{
		IList<Autodesk.Revit.DB.XYZ> vertices = GetVertices(element);
		IList<Autodesk.Revit.DB.Line> creaseLines = GetCreaseLines(element);
		IList<Autodesk.Revit.DB.Curve> sourceCurves = builder.GetSourceCurves();
		// Vertices are indexed twice through different indexer methods. The BuildCurveTree2 tree
		// supplies end candidates, and the BuildCurveTree tree is used by HasInnerVertex. All four
		// trees get the same 0.001 argument.
		RTree<Autodesk.Revit.DB.XYZ> vertexPointTree = spatialIndexer.BuildCurveTree2(vertices, 0.001);
		RTree<Autodesk.Revit.DB.XYZ> vertexIndexTree = spatialIndexer.BuildCurveTree(vertices, 0.001);
		RTree<Autodesk.Revit.DB.Curve> profileCurveTree = spatialIndexer.BuildCurveTree2(sourceCurves.ToList().Cast<Autodesk.Revit.DB.Curve>().ToList(), 0.001);
		RTree<Autodesk.Revit.DB.Curve> creaseCurveTree = spatialIndexer.BuildCurveTree2(creaseLines.ToList().Cast<Autodesk.Revit.DB.Curve>().ToList(), 0.001);
		// Distinct relies on CandidateSegment equality, so a segment found from both of its ends
		// is kept once regardless of direction.
		return vertices.SelectMany((Autodesk.Revit.DB.XYZ p) => FindSegmentsAtPoint(p, vertexPointTree, profileCurveTree, creaseCurveTree, vertexIndexTree)).Distinct().Select((CandidateSegment p) => p.ToLine())
			.ToList();
	}

	private IList<CandidateSegment> FindSegmentsAtPoint(Autodesk.Revit.DB.XYZ point, RTree<Autodesk.Revit.DB.XYZ> pointTree, RTree<Autodesk.Revit.DB.Curve> profileTree, RTree<Autodesk.Revit.DB.Curve> creaseTree, RTree<Autodesk.Revit.DB.XYZ> vertexTree)
	{
		Rectangle searchBounds = spatialIndexer.CreateBounds(point, 0.001);
		// A crease returned by the bounds query is followed only if it actually passes within
		// 0.001 of the vertex.
		return (from c in creaseTree.Intersects(searchBounds).Where((Autodesk.Revit.DB.Curve p) => IsPointOnCurve(p, point, 0.001))
			select c).ToList().SelectMany((Autodesk.Revit.DB.Curve p) => FindSegmentsAlongCurve(point, p, pointTree, profileTree, vertexTree))
			.ToList();
	}

	private IList<CandidateSegment> FindSegmentsAlongCurve(Autodesk.Revit.DB.XYZ point, Autodesk.Revit.DB.Curve curve, RTree<Autodesk.Revit.DB.XYZ> pointTree, RTree<Autodesk.Revit.DB.Curve> profileTree, RTree<Autodesk.Revit.DB.XYZ> vertexTree)
	{
		Rectangle searchBounds = spatialIndexer.CreateBounds(curve, null);
		// End candidates come from vertices inside the crease's bounds. The start vertex itself
		// and any vertex lying on the crease are excluded.
		List<Autodesk.Revit.DB.XYZ> nearbyPoints = (from p in pointTree.Intersects(searchBounds)
			where point.DistanceTo(p) > 0.001
			where !IsPointOnCurve(curve, p, 0.001)
			select p).ToList();
		if (CollectionHelper.IsNullOrEmpty(nearbyPoints))
		{
			return new List<CandidateSegment>();
		}
		// The crease endpoint farther from the vertex is picked, so direction points from that end
		// through the vertex and onward. The backward search covers the opposite sense.
		Autodesk.Revit.DB.XYZ farEnd = (from p in new List<Autodesk.Revit.DB.XYZ>
			{
				curve.GetEndPoint(0),
				curve.GetEndPoint(1)
			}
			orderby p.DistanceTo(point)
			select p).LastOrDefault();
		Autodesk.Revit.DB.XYZ direction = (point - farEnd).Normalize();
		CandidateSegment forward = FindSegmentInDirection(point, nearbyPoints, direction, profileTree);
		CandidateSegment backward = FindSegmentInDirection(point, nearbyPoints, direction.Negate(), profileTree);
		// Null results are dropped, and each remaining segment must pass HasInnerVertex.
		return (from p in new List<CandidateSegment>
			{
				forward,
				backward
			}
			where p != null
			select p into p
			where HasInnerVertex(p, vertexTree)
			select p).ToList();
	}

	private bool HasInnerVertex(CandidateSegment segment, RTree<Autodesk.Revit.DB.XYZ> vertexTree)
	{
		// Endpoints are flattened to Z = 0, and segments shorter than 0.0032808398950131233 after
		// flattening are rejected.
		Autodesk.Revit.DB.XYZ start = WithZ(segment.GetStart(), 0.0);
		Autodesk.Revit.DB.XYZ end = WithZ(segment.GetEnd(), 0.0);
		if (end.DistanceTo(start) < 0.0032808398950131233)
		{
			return false;
		}
		Autodesk.Revit.DB.Line line = Autodesk.Revit.DB.Line.CreateBound(start, end);
		Rectangle searchBounds = spatialIndexer.CreateBounds(line, null);
		// True when the vertex tree returns, within the flat line's bounds, any vertex not within
		// 0.001 of that line.
		return vertexTree.Intersects(searchBounds).Where((Autodesk.Revit.DB.XYZ p) => !IsPointOnCurve(line, p, 0.001)).Any((Autodesk.Revit.DB.XYZ p) => !IsPointOnCurve(line, p, 0.001));
	}

	private CandidateSegment FindSegmentInDirection(Autodesk.Revit.DB.XYZ start, List<Autodesk.Revit.DB.XYZ> points, Autodesk.Revit.DB.XYZ direction, RTree<Autodesk.Revit.DB.Curve> profileTree)
	{
		// The end is the nearest point whose unit direction from start matches direction within
		// 0.001.
		Autodesk.Revit.DB.XYZ end = (from p in points
			where (p - start).Normalize().IsAlmostEqualTo(direction, 0.001)
			orderby p.DistanceTo(start)
			select p).FirstOrDefault();
		if (end == null)
		{
			return null;
		}
		if (end.DistanceTo(start) < 0.0032808398950131233)
		{
			return null;
		}
		Autodesk.Revit.DB.Line line = Autodesk.Revit.DB.Line.CreateBound(start, end);
		Rectangle searchBounds = spatialIndexer.CreateBounds(line, null);
		// A segment whose start lies on any source profile curve is discarded.
		if ((from c in profileTree.Intersects(searchBounds)
			where IsPointOnCurve(c, start, 0.001)
			select c).FirstOrDefault() != null)
		{
			return null;
		}
		return new CandidateSegment(start, end);
	}

	private bool AreSameLine(Autodesk.Revit.DB.Line first, Autodesk.Revit.DB.Line second)
	{
		// Two lines match when their endpoints coincide within 0.0001, in the same or reversed
		// order.
		if (!(first.GetEndPoint(0).DistanceTo(second.GetEndPoint(0)) < 0.0001) || !(first.GetEndPoint(1).DistanceTo(second.GetEndPoint(1)) < 0.0001))
		{
			if (first.GetEndPoint(0).DistanceTo(second.GetEndPoint(1)) < 0.0001)
			{
				return first.GetEndPoint(1).DistanceTo(second.GetEndPoint(0)) < 0.0001;
			}
			return false;
		}
		return true;
	}

	private bool IsPointOnCurve(Autodesk.Revit.DB.Curve curve, Autodesk.Revit.DB.XYZ point, double tolerance)
	{
		try
		{
			// Any exception from Project is treated as the point not being on the curve.
			return curve.Project(point).XYZPoint.DistanceTo(point) < tolerance;
		}
		catch
		{
			return false;
		}
	}

	private IList<Autodesk.Revit.DB.Line> GetCreaseLines(ITopographyElement element)
	{
		Autodesk.Revit.DB.Toposolid toposolid = document.GetElement(element.Id) as Autodesk.Revit.DB.Toposolid;
		// An element that is not a Toposolid yields no crease lines.
		if (toposolid == null)
		{
			return new List<Autodesk.Revit.DB.Line>();
		}
		Autodesk.Revit.DB.SlabShapeEditor slabShapeEditor = toposolid.GetSlabShapeEditor();
		List<Autodesk.Revit.DB.Line> result = new List<Autodesk.Revit.DB.Line>();
		// The editor is enabled inside a transaction that is rolled back afterwards, so reading
		// creases leaves the model as it was. Regenerate runs after enabling, before the crease
		// list is read.
		using (Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(document))
		{
			transaction.Start(StringResolver.Lookup2(-1193619539));
			using (slabShapeEditor)
			{
				if (!slabShapeEditor.IsEnabled)
				{
					slabShapeEditor.Enable();
					document.Regenerate();
				}
				result = (from p in slabShapeEditor.SlabShapeCreases.Cast<Autodesk.Revit.DB.SlabShapeCrease>().Select(ToCreaseLine)
					where p != null
					select p).ToList();
			}
			transaction.RollBack();
			return result;
		}
	}

	private Autodesk.Revit.DB.Line ToCreaseLine(Autodesk.Revit.DB.SlabShapeCrease crease)
	{
		Autodesk.Revit.DB.XYZ position = crease.EndPoints[0].Position;
		Autodesk.Revit.DB.XYZ position2 = crease.EndPoints[1].Position;
		// Creases shorter than 0.0032808398950131233 become null and are filtered out by the
		// caller.
		if (position.DistanceTo(position2) < 0.0032808398950131233)
		{
			return null;
		}
		return Autodesk.Revit.DB.Line.CreateBound(position, position2);
	}

	private IList<Autodesk.Revit.DB.XYZ> GetVertices(ITopographyElement element)
	{
		return element.GetVertices();
	}

	private void SetDocument(Autodesk.Revit.DB.Document document)
	{
		this.document = document;
	}

	/// <summary>
	/// Holds an endpoint pair that serves as a Distinct key before being turned into a Line.
	/// </summary>
	private sealed class CandidateSegment
	{
		private Autodesk.Revit.DB.XYZ start;

		private Autodesk.Revit.DB.XYZ end;

		public CandidateSegment(Autodesk.Revit.DB.XYZ start, Autodesk.Revit.DB.XYZ end)
		{
			SetStart(start);
			SetEnd(end);
		}

		public Autodesk.Revit.DB.XYZ GetStart()
		{
			return start;
		}

		public void SetStart(Autodesk.Revit.DB.XYZ value)
		{
			start = value;
		}

		public Autodesk.Revit.DB.XYZ GetEnd()
		{
			return end;
		}

		public void SetEnd(Autodesk.Revit.DB.XYZ value)
		{
			end = value;
		}

		public override int GetHashCode()
		{
			// The hash is symmetric in start and end, so reversed segments hash alike. For
			// example, X values 3.7 and 10.2 give 3 + 10 = 13 in either order.
			return (int)GetStart().X + (int)GetEnd().X;
		}

		public override bool Equals(object obj)
		{
			CandidateSegment other = obj as CandidateSegment;
			if (other == null)
			{
				return false;
			}
			// Two segments are equal when their endpoints match by XYZ.Equals in the same or
			// swapped order.
			return (other.GetStart().Equals(GetStart()) && other.GetEnd().Equals(GetEnd())) || (other.GetStart().Equals(GetEnd()) && other.GetEnd().Equals(GetStart()));
		}

		public Autodesk.Revit.DB.Line ToLine()
		{
			return Autodesk.Revit.DB.Line.CreateBound(GetStart(), GetEnd());
		}
	}
}
