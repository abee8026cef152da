/*
 * Builds Revit topography surfaces from meshes, optionally trimmed to a set of border curves.
 * Every surface is made by passing a mesh's vertices and its non-degenerate triangles to
 * TopographySurface.Create. A request reuses its existing surface unless it has no valid surface
 * or has changed. With borders, the builder first clips the mesh through a temporary site
 * sub-region that is rolled back. If that throws, it uses a version-aware mesh cutter instead. The
 * public entry points set activeDocument before the helpers read it.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using EnvTopo.GeometryEntities;
using ResultingSurfaceIoC;
using ResultingSurfaceIoC.PublicClassesNS.MeshCutterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoBordersDefinerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.Tools;

#endregion

internal sealed class TopographySurfaceBuilder : SurfaceBuilderBase {

	#region Constructors.

	public TopographySurfaceBuilder(ElevationSampler c3DPointCreation, IFaceProvider meshContinousMetastructure,
		IMeshBuilder meshCutProvider, PointSampler meshCutAlgorithmTools, ITopoBordersAnalyser topoBordersAnalyser,
		PointMerger cutCurves, IRTreeXYZComparer xyzComparer, CurveSimplifier curveCutter) {
		elevationSampler = c3DPointCreation;
		faceProvider = meshContinousMetastructure;
		meshBuilder = meshCutProvider;
		pointSampler = meshCutAlgorithmTools;
		bordersAnalyser = topoBordersAnalyser;
		pointMerger = cutCurves;
		this.xyzComparer = xyzComparer;
		curveSimplifier = curveCutter;
	}

	#endregion

	#region Methods.

	/// <summary>
	/// Rebuilds a new surface in the same document from the given surface's own mesh.
	/// </summary>
	public TopographySurface CreateSurfaceFromElement(TopographySurface surface) {
		Mesh mesh = GetMesh(surface);
		return CreateSurface(surface.Document, mesh);
	}

	public TopographySurface CreateSurface(Document document, Mesh mesh) {
		IList<XYZ> vertices = mesh.Vertices;
		IList<PolymeshFacet> facets = GetFacets(mesh);
		return TopographySurface.Create(document, vertices, facets);
	}

	public TopographySurface CreateSurfaceWithBorders(UIApplication application, Mesh mesh, IList<Curve> borders) {
		activeDocument = application.ActiveUIDocument.Document;
		Mesh cutMesh = CutMeshWithBorders(application, mesh, borders);
		// A null mesh means cutting failed, because CutMeshWithBorders catches its own exceptions,
		// so the caller gets null instead of an exception.
		if (cutMesh == null) {
			return null;
		}

		return CreateSurface(activeDocument, cutMesh);
	}

	public TopographySurface GetSurfaceForRequest(UIApplication application, CurveSource request) {
		activeDocument = application.ActiveUIDocument.Document;
		if (!NeedsNewSurface(request)) {
			return activeDocument.GetElement(request.GetSurfaceId()) as TopographySurface;
		}

		IList<Curve> borders = request.GetBorderCurves();
		// With no borders, the request's first mesh is used unchanged.
		if (!borders.Any()) {
			return CreateSurface(activeDocument, request.GetMeshes().FirstOrDefault());
		}

		TopographySurface surface;
		// Any exception from the sub-region route switches to the mesh cutter below.
		try {
			surface = CreateSurfaceFromRegions(activeDocument, request.GetPoints(), request.GetCurveLoops());
		} catch {
			int? version = GetRevitVersion(application);

			if (!version.HasValue) {
				return null;
			}

			// The border curves are passed to the cutter as one loop.
			IList<IList<Curve>> borderLoops = new List<IList<Curve>> { borders };
			Mesh insideMesh = MeshCutProvider.GetInstance().GetMeshInsideBorders(activeDocument, request.GetMeshes().FirstOrDefault(), borderLoops, version.Value);
			surface = CreateSurface(activeDocument, insideMesh);
		}

		return surface;
	}

	private int? GetRevitVersion(UIApplication application) {
		if (!int.TryParse(application.Application.VersionNumber, out int version)) {
			return null;
		}

		return version;
	}

	private bool NeedsNewSurface(CurveSource request) {
		if (Equals(request.GetSurfaceId(), ElementId.InvalidElementId)) {
			return true;
		}

		if (!(activeDocument.GetElement(request.GetSurfaceId()) is TopographySurface)) {
			return true;
		}

		// A valid existing surface is still rebuilt when the request reports changes to itself,
		// its points or its borders.
		return request.HasChanged() || request.HasPointsChanged() || request.HasBordersChanged();
	}

	private TopographySurface CreateSurfaceFromRegions(Document document, IList<XYZ> points, IList<CurveLoop> loops) {
		Mesh mesh = GetSubRegionMesh(document, points, loops);
		if (mesh == null) {
			return null;
		}

		return CreateSurface(document, mesh);
	}

	/// <summary>
	/// SubTransaction needs an open Transaction on the document. Regenerate makes the sub-region's
	/// geometry available before its mesh is read. RollBack then discards the temporary surface and
	/// sub-region, so only the mesh leaves this method.
	/// </summary>
	private Mesh GetSubRegionMesh(Document document, IList<XYZ> points, IList<CurveLoop> loops) {
		SubTransaction transaction = new SubTransaction(document);
		try {
			transaction.Start();
			TopographySurface surface = TopographySurface.Create(document, points);
			SiteSubRegion subRegion = SiteSubRegion.Create(document, loops, surface.Id);
			document.Regenerate();
			Mesh mesh = GetMesh(subRegion.TopographySurface);
			transaction.RollBack();
			return mesh;
		} finally {
			transaction.Dispose();
		}
	}

	private Mesh GetMesh(TopographySurface surface) {
		// Takes the first Mesh in the element's geometry, or null if there is none.
		return surface.get_Geometry(new Options()).GetTransformed(Transform.Identity).FirstOrDefault(geometry => geometry is Mesh) as Mesh;
	}

	private IList<PolymeshFacet> GetFacets(Mesh mesh) {
		// Facets are built in triangle order, and triangles rejected by CreateFacet are dropped.
		return Enumerable.Range(0, mesh.NumTriangles).Select(mesh.get_Triangle).Select(CreateFacet).Where(facet => facet != null).ToList();
	}

	private PolymeshFacet CreateFacet(Autodesk.Revit.DB.MeshTriangle triangle) {
		List<XYZ> vertices = Enumerable.Range(0, 3).Select(triangle.get_Vertex).ToList();
		// The facet is skipped when the comparer, at a tolerance of 1e-05, does not return exactly
		// three vertices for the triangle.
		if (xyzComparer.InitialiseAndDistinct(vertices, 1e-05, true).Count != 3) {
			return null;
		}

		// These indices point into mesh.Vertices, which is the same list that CreateSurface passes
		// to TopographySurface.Create.
		return new PolymeshFacet((int)triangle.get_Index(0), (int)triangle.get_Index(1), (int)triangle.get_Index(2));
	}

	public TopographySurface ReplaceSurfaceBorders(UIApplication application, TopographySurface surface, IList<Curve> borders) {
		Mesh mesh = GetMesh(surface);
		return CreateSurfaceWithBorders(application, mesh, borders);
	}

	private Mesh CutMeshWithBorders(UIApplication application, Mesh mesh, IList<Curve> borders) {
		if (!borders.Any()) {
			return mesh;
		}

		try {
			IList<XYZ> vertices = mesh.Vertices;
			// Each vertex is flattened to the Z of the first border's start point, so the inside
			// test runs in the plane of the borders. For example, vertex (3,4,12) with a border
			// start Z of 0 becomes the key (3,4,0). The dictionary value keeps the original vertex
			// with its elevation.
			double zLevel = borders.FirstOrDefault()?.GetEndPoint(0).Z ?? 0;
			Dictionary<XYZ, XYZ> pointMap = vertices.ToDictionary(vertex => new XYZ(vertex.X, vertex.Y, zLevel), vertex => vertex);
			List<XYZ> flatPoints = pointMap.Select(pair => pair.Key).ToList();
			// Points returned as inside are mapped back through pointMap to recover their real
			// elevations.
			List<XYZ> insidePoints = pointSampler.GetPointsInside(flatPoints, borders).Select(point => pointMap[point]).ToList();
			IList<Curve> projectedBorders = ProjectBorders(mesh, borders);
			Mesh borderMesh = meshBuilder.BuildMesh(application.ActiveUIDocument.Document, projectedBorders);
			IList<XYZ> borderPoints = GetBorderPoints(mesh, borderMesh);
			List<XYZ> allPoints = insidePoints.Concat(borderPoints).ToList();
			// 0.0032808398950131233 is 1 mm in Revit's internal unit of feet. AllowModifyShape is
			// off so the border mesh outline is kept.
			EnvMesh envMesh = new EnvMesh(borderMesh, 0.0032808398950131233) { AllowModifyShape = false };
			envMesh.AddPoints(allPoints);
			return envMesh.CreateMesh();
		} catch {
			return null;
		}
	}

	private IList<XYZ> GetBorderPoints(Mesh mesh, Mesh borderMesh) {
		// Bound edge curves of the original mesh are intersected with unbound curves of the border
		// mesh. Each hit is then lifted to the height of the mesh faces beneath it.
		List<Curve> meshCurves = GeomUtils.FlatCurves(bordersAnalyser.GetAllCurves(mesh).Cast<Curve>().ToList()).Where(curve => curve.IsBound).ToList();
		List<Curve> borderCurves = GeomUtils.FlatCurves(bordersAnalyser.GetAllCurves(borderMesh).Cast<Curve>().ToList()).Where(curve => !curve.IsBound).ToList();
		IList<XYZ> points = pointMerger.GetIntersections(meshCurves, borderCurves);
		IList<Face> faces = faceProvider.GetMeshFaces(mesh);
		IList<double?> elevations = elevationSampler.ProjectOnFaces(points, faces);
		// The index pairs each point with its elevation. Points whose projection onto the faces
		// returned null are dropped.
		return points.Select((point, index) => (point, index))
			.Where(pair => elevations[pair.index].HasValue)
			.Select(pair => new XYZ(pair.point.X, pair.point.Y, elevations[pair.index].Value))
			.ToList();
	}

	private IList<Curve> ProjectBorders(Mesh mesh, IList<Curve> borders) {
		IList<Face> faces = faceProvider.GetMeshFaces(mesh);
		// Borders are ordered into loops, and each loop is projected onto the mesh faces
		// separately.
		return GeomUtils.OrderCurves2(borders).ToList()
			.SelectMany(loop => ProjectLoop(loop, faces))
			.ToList();
	}

	private IEnumerable<Curve> ProjectLoop(IList<Curve> loop, IList<Face> faces) {
		// Unbound results of the projection are discarded before the curves are simplified.
		List<Curve> projected = elevationSampler.ProjectOnFaces(loop, faces).Where(curve => curve.IsBound).ToList();
		return curveSimplifier.Simplify(projected);
	}

	#endregion

	#region Variables.

	private readonly ElevationSampler elevationSampler;
	private readonly IFaceProvider faceProvider;
	private readonly IMeshBuilder meshBuilder;
	private readonly PointSampler pointSampler;
	private readonly ITopoBordersAnalyser bordersAnalyser;
	private readonly PointMerger pointMerger;
	private readonly IRTreeXYZComparer xyzComparer;
	private readonly CurveSimplifier curveSimplifier;
	/// <summary>
	/// Set by CreateSurfaceWithBorders and GetSurfaceForRequest, and read by NeedsNewSurface.
	/// </summary>
	private Document activeDocument;

	#endregion
}
