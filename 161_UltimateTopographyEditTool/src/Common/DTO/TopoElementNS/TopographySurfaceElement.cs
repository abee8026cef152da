/*
 * Wraps a Revit TopographySurface behind ITopoElement so the tool can read its points, mesh edges,
 * borders and bounding boxes, and edit its points. Each point edit starts a TopographyEditScope on
 * the surface id, runs and commits an inner Transaction, then commits the scope. If a delete
 * fails, both are rolled back. TryToCreateNewElem can replace the wrapped surface, so most readers
 * first check IsElemValid and return empty results for a missing or deleted surface. Crease,
 * sketch and preview members do nothing or return empty lists, since AllowCreases is false here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using MeshProcessing.Entities.DirectContextVisualisatorNS;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS.TopoFailurePrePocessorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.OverrideSettingsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsComparerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ReferenceToposolidCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopographyTopFacesDefinerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoBordersDefinerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Common.DTO.TopoElementNS
{
	class TopographySurfaceElement : ITopoElement
	{
		/// <summary>
		/// Not readonly: TryToCreateNewElem replaces it on success and sets it to null on failure,
		/// so it can be null.
		/// </summary>
		private TopographySurface _topo;
		private readonly Document _doc;
		private readonly ITopoFailurePreProccesors _topoFailurePreProccesors;
		private readonly ITopoBordersAnalyser _topoBordersAnalyser;
		private readonly IOverrideSettingsManager _overrideSettingsManager;
		private readonly IPointsComparer _pointsComparer;
		public TopoElemType Type
		{
			// Always reports Standard; the setter discards any assigned value.
			get => TopoElemType.Standard;
			set { }
		}
		public event Action<BufferType, IList<VisualisationData>> VisualisationChanged;
		public event Action<IList<XYZ>> VerticesChanged;

		/// <summary>
		/// Set from the element in the constructor and again after a successful create; a failed
		/// create leaves the old value.
		/// </summary>
		public ElementId Id { get; private set; }

		public IList<XYZ> GetPoints()
		{
			// An invalid or deleted surface yields an empty list instead of throwing.
			if (!IsElemValid()) return new List<XYZ>();
			return _topo.GetPoints();
		}

		public Document Document => _doc;

		public bool AllowCreases => false;

		public TopographySurfaceElement(Document doc, TopographySurface elem)
		{
			_doc = doc;
			// Regenerating first means the element's geometry and points are current before
			// anything reads them.
			if (_doc.IsModifiable) _doc.Regenerate();

			_topo = elem;
			Id = GetId(elem);

			_overrideSettingsManager = IoCContainer.ResolveMain<IOverrideSettingsManager>();
			_topoBordersAnalyser = IoCContainer.ResolveMain<ITopoBordersAnalyser>();
			_topoFailurePreProccesors = IoCContainer.ResolveMain<ITopoFailurePreProccesors>();
			// Runs after Id is assigned, so the settings manager receives this wrapper with its
			// final id.
			_overrideSettingsManager.SetTopoForSettings(this);
			_pointsComparer = IoCContainer.ResolveMain<IPointsComparer>();
		}

		/// <summary>
		/// A null element gives InvalidElementId rather than null, so Id is never null.
		/// </summary>
		private ElementId GetId(Element elem)
		{
			var id = elem?.Id;
			if (id == null)
			{
				id = ElementId.InvalidElementId;
			}
			return id;
		}

		public IList<ElementId> GetDependentIds()
		{
			// Joins subregions, pads hosted on this surface and each pad's associated surface;
			// duplicates are kept.
			var subRegionsIds = CollectSubregions(_topo);
			var buildingPadIds = GetBuildingPadIds(_topo);
			var buildingPadTopoIds = GetBuildingPadTopoIds(_topo);
			return subRegionsIds.Concat(buildingPadIds).Concat(buildingPadTopoIds).ToList();
		}

		private IList<ElementId> CollectSubregions(TopographySurface topo)
		{
			// A null surface gives an empty list instead of null.
			var list = topo?.GetHostedSubRegionIds();
			if (list == null)
			{
				list = new List<ElementId>();
			}
			return list;
		}

		private IList<ElementId> GetBuildingPadIds(TopographySurface iniTopo)
		{
			if (iniTopo == null) return new List<ElementId>();
			// Scans every BuildingPad in the document and keeps those whose HostId is this
			// surface.
			var padSubregions = new FilteredElementCollector(iniTopo.Document)
				.OfClass(typeof(BuildingPad))
				.Cast<BuildingPad>()
				.Where(x => x.HostId.Equals(iniTopo.Id));

			var list = padSubregions.Select(s => s.Id).ToList();
			return list;
		}

		private IList<ElementId> GetBuildingPadTopoIds(TopographySurface iniTopo)
		{
			if (iniTopo == null) return new List<ElementId>();
			var padSubregions = new FilteredElementCollector(iniTopo.Document)
				.OfClass(typeof(BuildingPad))
				.Cast<BuildingPad>()
				.Where(x => x.HostId.Equals(iniTopo.Id));

			// Same filter as GetBuildingPadIds, but yields each pad's associated topography
			// surface id.
			return padSubregions.Select(s=>s.AssociatedTopographySurfaceId).ToList();
		}

		public void ChangePointsElevation(IList<ITopoPoint> points, IList<double> elevations)
		{
			// Revit accepts topography point edits only inside a TopographyEditScope, so the scope
			// starts on the surface id first. The inner transaction must be committed before the
			// scope commits.
			using var topoEditScope = new TopographyEditScope(_doc, "Topo_004");
			topoEditScope.Start(_topo.Id);
			using (var transaction = new Transaction(_doc))
			{
				transaction.Start("Topo_005");

				// Elevations are paired with points by index, so the list needs at least
				// points.Count entries.
				for (int elemIndex = 0; elemIndex < points.Count; elemIndex += 1)
				{
					var point = points[elemIndex];
					_topo?.ChangePointElevation(point.XYZPoint, elevations[elemIndex]);
				}

				transaction.Commit();
			}
			topoEditScope.Commit(new EmptyFailurePreprocessor());
		}

		public void MovePoints(IList<ITopoPoint> points, XYZ vector)
		{
			using var topoEditScope = new TopographyEditScope(_doc, "Topo_006");
			topoEditScope.Start(_topo.Id);
			using (var transaction = new Transaction(Document))
			{
				// The failure preprocessor is attached before Start so it covers this
				// transaction's failures.
				_topoFailurePreProccesors.Set(transaction);
				transaction.Start("Topo_005.1");
				// Every point is moved by the same vector.
				_topo?.MovePoints(points.Select(s=>s.XYZPoint).ToList(), vector);
				transaction.Commit();
			}
			topoEditScope.Commit(new EmptyFailurePreprocessor());
		}

		public void TryToCreateNewElem(IList<ITopoPoint> pointsToCreateTopo)
		{
			// Any exception while creating rolls the transaction back and leaves _topo null, so
			// IsElemValid then returns false.
			using var transaction = new Transaction(_doc);
			transaction.Start("Топо_007");
			try
			{
				_topo = TopographySurface.Create(_doc, pointsToCreateTopo.Select(s=>s.XYZPoint).ToList());
				// The interface manager gets the new id before the transaction commits.
				IoCContainer.InterfaceManager.SetIniTopoSettings(_topo.Id);
				Id = _topo.Id;
				transaction.Commit();
				// Re-registered after commit so the settings manager refers to the newly created
				// surface.
				_overrideSettingsManager.SetTopoForSettings(this);
			}
			catch (Exception)
			{
				_topo = null;
				transaction.RollBack();
			}
		}

		/// <summary>
		/// Valid only when the surface exists, is still a live Revit object and has a real id.
		/// </summary>
		public bool IsElemValid()
		{
			if (_topo != null)
			{
				if (_topo.IsValidObject) return !_topo.Id.Equals(ElementId.InvalidElementId);
			}

			return false;
		}

		public void AddPointsMain(IList<XYZ> xyzes)
		{
			using var topoEditScope = new TopographyEditScope(_doc, "Topo_008");
			topoEditScope.Start(_topo.Id);
			using (var transaction = new Transaction(_doc))
			{
				// Attached before Start, as in MovePoints.
				_topoFailurePreProccesors.Set(transaction);

				transaction.Start("Topo_009");
				_topo.AddPoints(xyzes);
				transaction.Commit();
			}
			topoEditScope.Commit(new EmptyFailurePreprocessor());
		}

		/// <summary>
		/// Returns false when Revit rejected the deletion and nothing was changed.
		/// </summary>
		public bool DeleteTopoPointsMain(IList<ITopoPoint> topoPoints)
		{
			var points = topoPoints.Select(s => s.XYZPoint).ToList();
			return DeletePoints(points);
		}

		private bool DeletePoints(IList<XYZ> points)
		{
			using var topoEditScope = new TopographyEditScope(_doc, "Topo_010");
			topoEditScope.Start(_topo.Id);
			using (var transaction = new Transaction(_doc))
			{
				transaction.Start("Topo_011");
				try
				{
					_topo?.DeletePoints(points);
				}
				catch (Exception)
				{
					// Rolls back the transaction and cancels the scope, so a failed delete leaves
					// the surface untouched.
					transaction.RollBack();
					topoEditScope.Cancel();
					return false;
				}

				transaction.Commit();
			}
			topoEditScope.Commit(new EmptyFailurePreprocessor());
			return true;
		}

		public XYZ GetClosestPoint(XYZ testPoint)
		{
			// Builds an outline around the single test point and asks the surface for the points
			// inside it.
			var outline = IoCContainer.RectangleCreator.GetOutlineForPoints(new List<XYZ> { testPoint });
			var list = _topo?.FindPoints(outline);
			if (list == null)
			{
				list = new List<XYZ>();
			}

			// Keeps only points closer than 10e-9 (1e-8) to the test point, nearest first. A point
			// 5e-9 away is returned; one 2e-8 away is not, and then the result is null.
			var closestPoint = list
				.Where(x => x.DistanceTo(testPoint) < 10e-9)
				.OrderBy(x => x.DistanceTo(testPoint))
				.FirstOrDefault();
			return closestPoint;
		}

		public IList<Curve> GetFlatCurves()
		{
			// Returns the mesh triangle edges flattened; an edge shared by two triangles appears
			// twice.
			if (!IsElemValid()) return new List<Curve>();
			var topoLines = GetTopoLines();
			return FlatCurves(topoLines);
		}

		public IList<ITopoPoint> GetCornerOrEdgePoints(IList<ITopoPoint> topoPoints)
		{
			return new List<ITopoPoint>();
		}

		public double GetMinDistanceBetweenPoints()
		{
			// A fixed value of 1e-6 in Revit internal length units.
			return 10e-7;
		}

		public IList<CurveLoop> GetSketchCurveLoops()
		{
			if (!IsElemValid()) return new List<CurveLoop>();
			// Each border chain is flattened, nulls dropped, and the rest becomes one CurveLoop.
			var curveLoops = _topoBordersAnalyser.GetBorders(_topo)
				.Select(s => UltimateTopographyEditTool.Tools.GeomUtils.FlatCurves(s.Cast<Curve>().ToList()).Where(x => x != null)
				.ToList())
				.Select(s => CurveLoop.Create(s.ToList()));
			return curveLoops.ToList();
		}

		public IList<Mesh> GetTopMeshes()
		{
			if (!IsElemValid()) return new List<Mesh>();
			// Uses the identity transform and keeps only Mesh objects from the geometry.
			var geomElem = _topo.get_Geometry(new Options()).GetTransformed(Transform.Identity);
			var meshes = geomElem.Where(x => x is Mesh).Cast<Mesh>();
			return meshes.ToList();
		}

		public IList<IList<Curve>> GetCurveBorders()
		{
			if (!IsElemValid()) return new List<IList<Curve>>();
			var borderCurves = _topoBordersAnalyser.GetBorders(_topo);
			// Same borders as GetSketchCurveLoops, but as unflattened curve lists.
			return borderCurves.Select(s => (IList<Curve>) s.Cast<Curve>().ToList()).ToList();
		}

		public ElementId GetCategoryId()
		{
			return new ElementId(BuiltInCategory.OST_Topography);
		}

		public void SetTypeId(ElementId newTypeId)
		{
			
		}

		/// <summary>
		/// Returns GetTopFaces' result directly, with no separate copy made here.
		/// </summary>
		public IList<Face> GetCopyOfTopFaces()
		{
			return GetTopFaces();
		}

		public IList<Curve> GetCurveEdges()
		{
			return new List<Curve>();
		}

		public SlabShapeEditor InitPointsTree()
		{
			// Always returns null.
			return default;
		}

		public IList<BoundingBoxXYZ> GetCommonBoundingBoxes(View view)
		{
			if (!IsElemValid()) return new List<BoundingBoxXYZ>();
			// Boxes come from the surface whose id TopoManager reports, not from _topo.
			var topo = _doc.GetElement(IoCContainer.TopoManager.GetTopoId()) as TopographySurface;
			BoundingBoxXYZ siteBBox;
			IList<BoundingBoxXYZ> subregionsBBoxes;
			IList<BoundingBoxXYZ> foundationBBoxes;
			siteBBox = topo.get_BoundingBox(view);
			subregionsBBoxes = GetSiteSubregionsBBoxes(topo, view);
			foundationBBoxes = GetBuildingPadBBoxes(topo, view);

			// Puts the site box first, then subregions, pads and pad surfaces; null boxes are
			// dropped.
			return new List<BoundingBoxXYZ>{siteBBox}.Concat(subregionsBBoxes).Concat(foundationBBoxes).Where(x=>x != null).ToList();
		}

		private IList<BoundingBoxXYZ> GetBuildingPadBBoxes(TopographySurface topo, View view)
		{
			var padSubregions = new FilteredElementCollector(_doc)
				.OfClass(typeof(BuildingPad))
				.Cast<BuildingPad>()
				.Where(x => x.HostId.Equals(topo.Id))
				.ToList();

			// Each pad's associated surface is looked up and boxed along with the pads.
			var topos = padSubregions.Select(s => s.AssociatedTopographySurfaceId).Select(_doc.GetElement).ToList();
			return padSubregions.Concat(topos).Select(s => s.get_BoundingBox(view)).ToList();
		}

		private IList<BoundingBoxXYZ> GetSiteSubregionsBBoxes(TopographySurface topo, View view)
		{
			return topo
				.GetHostedSubRegionIds()
				.Select(_doc.GetElement)
				.Select(s => s.get_BoundingBox(view))
				.ToList();
		}

		public void InsertLinesAsCreases(IList<Line> curves)
		{
			
		}

		public void UpdatePreviewCreases()
		{
		}

		public IList<Line> GetCreasesAsLines()
		{
			return new List<Line>();
		}

		public IList<EnvCrease> GetCreases()
		{
			return new List<EnvCrease>();
		}

		public void DeleteCreases(IList<Line> creases)
		{
		}

		public int GetInteriorPointsCount()
		{
			if (!IsElemValid()) return 0;
			// Counts only interior points, so boundary points are excluded.
			return _topo.GetInteriorPoints().Count;
		}

		public void Simplify(double percentageValue)
		{
			if (!IsElemValid()) return;
			SimplifyTopo(percentageValue);
		}

		private void SimplifyTopo(double percentageValue)
		{
			// The simplified vertex set is compared with the current points through GetMissed at
			// tolerance 10e-9, and the returned points are deleted.
			var pointsToDelete = GetSimplidfiedPoints(percentageValue);
			var missedPointsInSimplified = _pointsComparer.GetMissed(pointsToDelete, GetPoints(), false, 10e-9);
			DeletePoints(missedPointsInSimplified);
		}

		private IList<XYZ> GetSimplidfiedPoints(double percentageValue)
		{
			// A temporary reference toposolid is built from the current points, simplified and
			// read, then rolled back so it never stays in the document.
			using var transaction = new Transaction(Document);
			transaction.Start("Топо_00124");
			var topo = IoCContainer.ResolveMain<IReferenceToposolidCreator>().SmartCreate(Document, GetPoints(),
				new List<CurveLoop>());
			topo.Simplify(percentageValue);
			var slabShapeEditor = topo.GetSlabShapeEditor();
			slabShapeEditor.Enable();
			// Regenerates so the slab shape vertices reflect the simplification before they are
			// read.
			Document.Regenerate();
			var slabShapeVertices = slabShapeEditor.SlabShapeVertices.Cast<SlabShapeVertex>()
				.Select(s => s.Position).ToList();
			// Rolling back removes the helper toposolid; only the copied positions are returned.
			transaction.RollBack();
			return slabShapeVertices;
		}

		public IList<Face> GetTopFaces()
		{
			if (!IsElemValid()) return new List<Face>();
			return IoCContainer.ResolveMain<ITopographyTopFacesDefiner>().Get(_topo);
		}

		private IList<Curve> FlatCurves(IList<Curve> topoLines)
		{
			// Curves that FlatCurve returns as null are dropped.
			return topoLines.Select(GeomUtils.FlatCurve).Where(x => x != null).ToList();
		}

		private IList<Curve> GetTopoLines()
		{
			// Uses only the first mesh in the surface geometry.
			var mesh = GetTopoMesh();

			return Enumerable.Range(0, mesh.NumTriangles)
				.Select(mesh.get_Triangle)
				.SelectMany(GetLinesFromTriangle)
				.ToList();
		}

		private Mesh GetTopoMesh()
		{
			var geomElem = _topo.get_Geometry(new Options()).GetTransformed(Transform.Identity);
			var mesh = geomElem.FirstOrDefault(x => x is Mesh) as Mesh;
			return mesh;
		}

		private IEnumerable<Curve> GetLinesFromTriangle(MeshTriangle triangle)
		{
			// Builds edges 0-1, 1-2 and 2-0, wrapping the last index back to 0. If vertices 0 and
			// 1 coincide, that edge throws, becomes null and is filtered out, leaving two lines.
			var points = Enumerable.Range(0, 3).Select(triangle.get_Vertex).ToList();
			var lines = points.Select((s, index) =>
			{
				try
				{
					return Line.CreateBound(s, points[index == points.Count - 1 ? 0 : index + 1]);
				}
				catch
				{
					return null;
				}
			});

			return lines.Where(x => x != null).ToList();
		}

		public bool IsBoundaryPoint(XYZ point)
		{
			// Returns false for an invalid surface, which also makes GetCornerPoints return an
			// empty list.
			if (!IsElemValid()) return false;
			return _topo.IsBoundaryPoint(point);
		}

		/// <summary>
		/// A topography surface has no sketch, so the points are deleted as they are.
		/// </summary>
		public void DeletePointsWithoutSketchModifying(IList<XYZ> pointsToDelete)
		{
			if (!IsElemValid()) return;
			DeletePoints(pointsToDelete);
		}

		/// <summary>
		/// A topography surface takes every point, so no point is left over.
		/// </summary>
		public IList<XYZ> TryToAddPointsInsideMain(IList<XYZ> points)
		{
			// For an invalid surface every input point comes back as left over. Otherwise all are
			// added and none remain.
			if (!IsElemValid()) return points;
			AddPointsMain(points);
			return new List<XYZ>();
		}

		/// <summary>
		/// The corners of a topography surface are its boundary points.
		/// </summary>
		public IList<XYZ> GetCornerPoints(IList<XYZ> missedPoints)
		{
			return missedPoints.Where(IsBoundaryPoint).ToList();
		}

		/// <summary>
		/// A topography surface has no sketch to modify.
		/// </summary>
		public void ModifySketch(IList<Curve> referenceGeometrySketchCurves)
		{
		}

		/// <summary>
		/// The host draws the surface itself; there is no preview data to push.
		/// </summary>
		public void UpdateVisualisationData()
		{
		}

		public Mesh GetTriangleMeshUnder(XYZ origin, XYZ direction)
		{
			if (!IsElemValid()) return null;
			return GeomUtils.GetTriangleMeshUnder(new List<Mesh> { GetTopoMesh() }, origin, direction);
		}

		public void DeleteElem(Document document)
		{
			// Deletes in its own transaction on the passed document, using the wrapped surface's
			// id.
			if (!IsElemValid()) return;
			using var transaction = new Transaction(document);
			transaction.Start("Топо_012");
			document.Delete(_topo.Id);
			transaction.Commit();
		}
	}
}
