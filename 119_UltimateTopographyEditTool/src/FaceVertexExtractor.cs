/*
 * Collects points where curves cross the side faces of a solid extruded from curve loops.
 * ConvertToPoints extrudes the builder's loops over the Z range of its source curves and drops
 * faces whose normal points straight up or down. It then uses a curve R-tree to intersect each
 * remaining face with nearby curves. ConvertLines over loops does the reverse: it indexes the
 * faces and intersects each curve with them. ConvertLines over slope lines closes the surface
 * curves into loops and splits each line at those crossings. loadType and faces are set only by
 * ConvertToPoints and are read by the arc midpoint step, so that step uses whatever the last
 * ConvertToPoints call stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Entities;
using UltimateTopographyEditTool.Entities.CommonToolsNS;
using UltimateTopographyEditTool.Tools;
using UltimateTopographyEditTool.UiEntities;
using XYZComparerNS = UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class FaceVertexExtractor : ICurveLoopConverter
{
	private readonly ISpatialIndexer spatialIndexer;

	private readonly IElementEditor elementEditor;

	private readonly IFaceCalculator faceCalculator;

	private readonly XYZComparerNS.IRTreeXYZComparer irtreeXYZComparer;

	private int loadType;

	private IList<Face> faces;

	public FaceVertexExtractor(ISpatialIndexer spatialIndexer, IElementEditor elementEditor, IFaceCalculator faceCalculator, XYZComparerNS.IRTreeXYZComparer irtreeXYZComparer)
	{
		this.spatialIndexer = spatialIndexer;
		this.elementEditor = elementEditor;
		this.faceCalculator = faceCalculator;
		this.irtreeXYZComparer = irtreeXYZComparer;
	}

	public IList<XYZ> ConvertToPoints(TopographyBuilder topographyBuilder)
	{
		IList<Curve> subdividedSurfaceCurves = topographyBuilder.GetSourceCurves();
		IList<CurveLoop> curveLoops = topographyBuilder.GetCurveLoops();
		// On empty input this returns before loadType and faces are set, so they keep the values
		// from any earlier call.
		if (!subdividedSurfaceCurves.Any() || !curveLoops.Any())
		{
			return new List<XYZ>();
		}
		loadType = elementEditor.GetSettings().GetLoadType();
		faces = topographyBuilder.GetFaces();
		// The extrusion runs from 1 below the lowest to 1 above the highest tessellated point. For
		// example, curves spanning Z 10 to 14 give min 9 and max 15, so the height is 6.
		var (z, num) = GetMin(subdividedSurfaceCurves);
		IList<CurveLoop> extruded = ExtrudeConvert(curveLoops, z);
		Solid solid = ToSolid(extruded, num - z);
		IList<Face> planarFaces = GetPlanarFaces(solid);
		RTree<Curve> rTree = spatialIndexer.BuildCurveTree2(subdividedSurfaceCurves, 0.001);
		return planarFaces.SelectMany((Face a) => GetFaceMeshPoints(a, rTree)).ToList();
	}

	/// <summary>
	/// Despite its name, this returns both bounds, each widened by 1.
	/// </summary>
	private (double min, double max) GetMin(IList<Curve> curves)
	{
		List<XYZ> list = curves.SelectMany((Curve a) => a.Tessellate()).ToList();
		double item = list.Min((XYZ a) => a.Z) - 1.0;
		double item2 = list.Max((XYZ a) => a.Z) + 1.0;
		return (min: item, max: item2);
	}

	public IList<IList<XYZ>> ConvertLines(IList<CurveLoop> curveLoop, IList<Curve> surfaceCurves)
	{
		if (!surfaceCurves.Any())
		{
			return new List<IList<XYZ>>();
		}
		var (num, num2) = GetMin(surfaceCurves);
		IList<CurveLoop> extruded = ExtrudeConvert(curveLoop, num);
		Solid solid = ToSolid(extruded, num2 - num);
		IList<Face> planarFaces = GetPlanarFaces(solid);
		RTree<Face> rTree = spatialIndexer.CreateBounds(planarFaces);
		return surfaceCurves.Select((Curve a) => GetFaceMeshPoints(a, rTree)).ToList();
	}

	public IList<Line> ConvertLines(IList<Line> existingSlopeLines, IList<Curve> surfaceCurves)
	{
		// Surface curves that cannot form a loop, or form only an open one, are discarded; if none
		// close, the slope lines come back unchanged.
		List<CurveLoop> list = GeomUtils.OrderCurves2(surfaceCurves)
			.Select(CreateClosedCurveLoopOrDefault)
			.Where(IsClosedCurveLoopOrDefault)
			.ToList();
		if (CollectionHelper.IsNullOrEmpty(list))
		{
			return existingSlopeLines;
		}
		// Results keep the order of the slope lines, which the index pairing in GetLineSegments
		// relies on.
		IList<IList<XYZ>> xYZsFromRCTreeMeshes = ConvertLines(list, existingSlopeLines.Cast<Curve>().ToList());
		IList<(XYZ, XYZ)> lineSegments = GetLineSegments(existingSlopeLines, xYZsFromRCTreeMeshes);
		IList<(XYZ, XYZ)> list2 = RemoveContainedCorrectMeshSection(lineSegments, surfaceCurves);
		return GetLines(list2);
	}

	private IList<Line> GetLines(IList<(XYZ, XYZ)> tuples)
	{
		return (from a in (from a in tuples
				select GetLineOrNullIfVertical(a)).ToList()
			where a is not null
			select a).ToList();
	}

	private Line? GetLineOrNullIfVertical((XYZ, XYZ) tuple)
	{
		// The tolerance is 1 mm in Revit's internal feet. Despite the method name, any piece
		// shorter than that is skipped, whatever its direction.
		if (!(tuple.Item1.DistanceTo(tuple.Item2) < 0.0032808398950131233))
		{
			return Line.CreateBound(tuple.Item1, tuple.Item2);
		}
		return null;
	}

	private IList<(XYZ, XYZ)> RemoveContainedCorrectMeshSection(IList<(XYZ, XYZ)> tuples, IList<Curve> surfaceCurves)
	{
		RTree<Curve> rtree = spatialIndexer.BuildCurveTree2(surfaceCurves, 0.001);
		// The containment test is done at the height of the first surface curve's first point, or
		// at 0 when there are no curves.
		double elevation = surfaceCurves.FirstOrDefault()?.Tessellate().FirstOrDefault()?.Z ?? 0.0;
		return (from a in tuples
			where IsMidpointInsideBoundaries(a, rtree, elevation)
			select a).ToList();
	}

	private bool IsMidpointInsideBoundaries((XYZ, XYZ) tuple, RTree<Curve> rtree, double elevation)
	{
		return GeomUtils.IsPointInsideBoundaries(GeomUtils.SetElevation((tuple.Item1 + tuple.Item2) * 0.5, elevation), rtree, 11);
	}

	private IList<(XYZ, XYZ)> GetLineSegments(IList<Line> existingSlopeLines, IList<IList<XYZ>> XyzLists)
	{
		// The index i pairs each line with the crossing points found for that same line.
		return existingSlopeLines.SelectMany((Line a, int i) => GetLineSegments(a, XyzLists[i])).ToList();
	}

	private IList<(XYZ a, XYZ b)> GetLineSegments(Line line, IList<XYZ> xYZ_Matches)
	{
		// The key is start parameter minus projected parameter, so points run from the line's end
		// back to its start. For example, parameters 0, 4 and 10 give keys 0, -4 and -10, so the
		// order is 10, 4, 0.
		IList<XYZ> source = irtreeXYZComparer.InitialiseAndDistinct((from a in Enumerable.Range(0, 2).Select(line.GetEndPoint).Concat(xYZ_Matches)
			orderby line.GetEndParameter(0) - line.Project(a).Parameter
			select a).ToList(), 1E-05, false);
		List<(XYZ, XYZ)> list = new List<(XYZ, XYZ)>();
		// Consecutive sorted points form the pieces, so n points give n-1 segments.
		for (int i = 0; i < source.Count - 1; i++)
		{
			list.Add((source[i], source[i + 1]));
		}
		return list;
	}

	private bool IsClosedCurveLoopOrDefault(CurveLoop? a)
	{
		if (a != null)
		{
			return !a.IsOpen();
		}
		return false;
	}

	private CurveLoop? CreateClosedCurveLoopOrDefault(IList<Curve> a)
	{
		try
		{
			// CurveLoop.Create throws when the curves are not contiguous; that case becomes null
			// and is filtered out afterwards.
			return CurveLoop.Create(a);
		}
		catch
		{
			return null;
		}
	}

	private IList<XYZ> GetFaceMeshPoints(Curve curve, RTree<Face> rtreeFaces)
	{
		Rectangle boundaries = spatialIndexer.CreateBounds(curve, null);
		// Only faces whose R-tree bounds meet the curve's bounds are intersected.
		return rtreeFaces.Intersects(boundaries).SelectMany((Face a) => GetXYZs(a, curve)).ToList();
	}

	private IList<Face> GetPlanarFaces(Solid solid)
	{
		return (from a in solid.Faces.Cast<Face>()
			where !facePointsVertically(a)
			select a).ToList();
	}

	/// <summary>
	/// Non-planar faces return false and so are kept as side faces.
	/// </summary>
	private bool facePointsVertically(Face a)
	{
		if (!(a is PlanarFace planarFace))
		{
			return false;
		}
		if (!planarFace.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ))
		{
			return planarFace.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ.Negate());
		}
		return true;
	}

	private IEnumerable<XYZ> GetFaceMeshPoints(Face face, RTree<Curve> rTree)
	{
		Rectangle boundaries = spatialIndexer.CreateBounds(new List<Face> { face });
		List<XYZ> list = rTree.Intersects(boundaries).SelectMany((Curve a) => GetXYZs(face, a)).ToList();
		// Extra arc midpoints are added only when loadType is not 1 and the face has a
		// mesh-rectangle edge.
		if (!IsConsiderDoubleToleranceRBoxLines(face))
		{
			return list;
		}
		return GetDoubleEdgesMesh(face, list);
	}

	private IEnumerable<XYZ> GetDoubleEdgesMesh(Face face, List<XYZ> list)
	{
		// This takes the first arc among the face edges, not simply the first edge; a face without
		// arcs keeps only its crossings.
		Curve curve = GetFirstEdgeCurve(face);
		if (curve == null)
		{
			return list;
		}
		// The crossings are projected onto the arc, and the arc's ends are added before duplicates
		// within 0.001 are merged. For example, arc parameters 0 to 2 with a crossing at 0.8 give
		// 0, 0.8 and 2, so the midpoints are 0.4 and 1.4.
		List<double> list2 = list.Select((XYZ a) => curve.Project(a).Parameter).OrderBy((double a) => a).ToList();
		list2.Add(curve.GetEndParameter(1));
		list2.Insert(0, curve.GetEndParameter(0));
		List<double> source = list2.Distinct(new DoubleComparer(0.001)).ToList();
		List<double> list3 = new List<double>();
		for (int i = 0; i < source.Count - 1; i++)
		{
			list3.Add((source[i] + source[i + 1]) * 0.5);
		}
		List<XYZ> list4 = list3.Select((double a) => curve.Evaluate(a, false)).ToList();
		IList<XYZ> meshPoints = GetMeshPoints(list4);
		return list.Concat(meshPoints);
	}

	private IList<XYZ> GetMeshPoints(List<XYZ> projectPoints)
	{
		// CheckFaces gives one nullable elevation per point, matched by index. Points with null
		// are dropped, and the rest are moved to the returned Z.
		IList<double?> source = faceCalculator.CheckFaces(projectPoints, faces);
		List<int> containedIndices = (from a in source.Select((double? a, int b) => (a: a, b: b)).Where(((double? a, int b) a) => a.a.HasValue)
			select a.b).ToList();
		return projectPoints.Select((XYZ a, int i) => (x: a, y: i)).Where(((XYZ x, int y) a) => containedIndices.Contains(a.y)).Select(((XYZ x, int y) a) => GeomUtils.SetElevation(a.x, source[a.y].Value))
			.ToList();
	}

	private Curve? GetFirstEdgeCurve(Face face)
	{
		return face.GetEdgesAsCurveLoops().SelectMany((CurveLoop a) => a).FirstOrDefault((Curve a) => a is Arc) as Arc;
	}

	private bool IsConsiderDoubleToleranceRBoxLines(Face face)
	{
		if (loadType == 1)
		{
			return false;
		}
		return face.GetEdgesAsCurveLoops().SelectMany((CurveLoop a) => a).Any((Curve a) => GeomUtils.IsMeshRectangleLine(a));
	}

	private IList<CurveLoop> ExtrudeConvert(IList<CurveLoop> curveLoops, double min)
	{
		// The loops are shifted so that the start of the first curve sits at min; the other curves
		// move by the same amount.
		Transform offsetTransform = Transform.CreateTranslation((min - (curveLoops.FirstOrDefault()?.FirstOrDefault()?.GetEndPoint(0).Z ?? 0.0)) * XYZ.BasisZ);
		return curveLoops.Select((CurveLoop a) => CurveLoop.CreateViaTransform(a, offsetTransform)).ToList();
	}

	private Solid? ToSolid(IList<CurveLoop> extruded, double v)
	{
		return GeometryCreationUtilities.CreateExtrusionGeometry(extruded, XYZ.BasisZ, v);
	}

	private IList<XYZ> GetXYZs(Face face, Curve curve)
	{
		SetComparisonResult setComparisonResult = face.Intersect(curve, out IntersectionResultArray result);
		// Only an Overlap result yields points; any other result gives an empty list.
		if (!setComparisonResult.Equals(SetComparisonResult.Overlap))
		{
			return new List<XYZ>();
		}
		List<XYZ> list = Enumerable.Range(0, 2).Select(curve.GetEndPoint).ToList();
		// Hits within 1 mm of either curve end are dropped, so an endpoint merely touching the
		// face is not counted as a crossing.
		return (from a in result.Cast<IntersectionResult>().Select((IntersectionResult a) => a.XYZPoint)
			where list.All((XYZ b) => b.DistanceTo(a) > 0.0032808398950131233)
			select a).ToList();
	}
}
