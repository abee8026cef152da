/*
 * Builds a non-editable TopographySurface from a mesh by passing the mesh vertices and its
 * non-degenerate triangles to TopographySurface.Create. The mesh comes from one of three sources:
 * an existing surface's geometry, a mesh cut to sketch contours, or a temporary site subregion
 * made inside a rolled-back subtransaction. For the contour cut, the contour is triangulated, then
 * the original interior vertices and the crossing points of both meshes' borders are added to it.
 * ThrowSiteSubregion returns the original element when nothing changed, tries the subregion route
 * first, and falls back to MeshCutProvider if that throws.
 */
namespace UltimateTopographyEditTool.Entities.CommonToolsNS.NotEditableTopographyCreatorNS;

using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Architecture;
using StartModeNS.PointsAlignManagerNS.PointsAlignerNS;
using TopographyTopFacesDefinerNS;
using CurveIntersectorNS;
using Autodesk.Revit.DB;
using ContourTriangulatorNS;
using EnvTopo.GeometryEntities;
using IsPointInsideDefinerNS;
using CurvesEndMergerNS;
using MainSelectionProviderNS;

using TopoBordersDefinerNS;

using Tools;
using Autodesk.Revit.UI;
using XYZComparerNS;

internal class NotEditableTopographyCreator : INotEditableTopographyCreator
{
    private readonly IPointsAligner _pointsAligner;
    private readonly ITopographyTopFacesDefiner _topographyTopFacesDefiner;
    private readonly IContourTriangulator _contourTriangulator;
    private readonly IIsPointInsideDefiner _isPointInsideDefiner;
    private readonly ITopoBordersAnalyser _topoBordersAnalyser;
    private readonly ICurveIntersector _curveIntersector;
    private readonly IRTreeXYZComparer _rTreeXyzComparer;
    private readonly ICurvesEndMerger _curvesEndMerger;

    /// <summary>
    /// Set by the UIApplication-based entry points before SomethingChanged and the mesh-building
    /// calls read it.
    /// </summary>
    private Document _doc;

    public NotEditableTopographyCreator(
        IPointsAligner pointsAligner,
        ITopographyTopFacesDefiner topographyTopFacesDefiner,
        IContourTriangulator contourTriangulator,
        IIsPointInsideDefiner isPointInsideDefiner,
        ITopoBordersAnalyser topoBordersAnalyser,
        ICurveIntersector curveIntersector,
        IRTreeXYZComparer rTreeXyzComparer,
        ICurvesEndMerger curvesEndMerger)
    {
        _pointsAligner = pointsAligner;
        _topographyTopFacesDefiner = topographyTopFacesDefiner;
        _contourTriangulator = contourTriangulator;
        _isPointInsideDefiner = isPointInsideDefiner;
        _topoBordersAnalyser = topoBordersAnalyser;
        _curveIntersector = curveIntersector;
        _rTreeXyzComparer = rTreeXyzComparer;
        _curvesEndMerger = curvesEndMerger;
    }

    /// <summary>
    /// Rebuilds the surface from its own rendered mesh, so triangles with coincident corners are
    /// dropped; this method does not delete the source element.
    /// </summary>
    public TopographySurface MakeNotEditable(TopographySurface topographySurface)
    {
        var mesh = GetMesh(topographySurface);
        return CreateFromMesh(topographySurface.Document, mesh);
    }



    public TopographySurface CreateFromMesh(Document document, Mesh mesh)
    {
        var vertices = mesh.Vertices;
        var facets = GetFacets(mesh);

        // The full vertex list is passed unchanged, so facet indices stay valid even when some
        // triangles were filtered out.
        var surface = TopographySurface.Create(document, vertices, facets);

        return surface;
    }
    public TopographySurface CreateFromMesh(UIApplication uiApp, Mesh initialMesh,
        IList<Curve> sketchCurves)
    {
        _doc = uiApp.ActiveUIDocument.Document;

        var mesh = CutMeshByContours(uiApp, initialMesh, sketchCurves);

        // CutMeshByContours turns any failure into null, so callers get null rather than an
        // exception.
        if (mesh == null) return null;
        return CreateFromMesh(_doc, mesh);
    }

    public TopographySurface ThrowSiteSubregion(UIApplication uiApp, ReferenceGeometry referenceGeometry)
    {
        _doc = uiApp.ActiveUIDocument.Document;

        // If the stored element is still a topography surface and neither sketch nor points
        // changed, the existing element is returned and no new surface is created.
        if (!SomethingChanged(referenceGeometry)) return _doc.GetElement(referenceGeometry.InitialElementId) as TopographySurface;

        var sketchCurves = referenceGeometry.SketchCurves;

        if (sketchCurves.Any())
        {
            try
            {
                // Any exception from the subregion route drops into the catch, which cuts the
                // first mesh by the sketch curves instead.
                return CreateThrowSiteRegionFromPointsAndCurves(_doc, referenceGeometry.AllPoints,
                    referenceGeometry.SketchLoops);
            }
            catch 
            {
                // MeshCutProvider needs the numeric Revit version; a VersionNumber that does not
                // parse as an int makes this path return null.
                var version = GetVersion(uiApp);
                if (version == null) return null;

                IList<IList<Curve>> curves = new List<IList<Curve>> { sketchCurves };
                var mesh = MeshCutProvider
                    .GetInstance()
                    .GetMeshInsideBorders(_doc, referenceGeometry.Meshes.FirstOrDefault(), curves, version.Value);

                return CreateFromMesh(_doc, mesh);
            }
        }
        
        // With no sketch curves, the first reference mesh is used uncut; FirstOrDefault gives null
        // when Meshes is empty.
        return CreateFromMesh(_doc, referenceGeometry.Meshes.FirstOrDefault());
    }

    private int? GetVersion(UIApplication uiApp)
    {
        if(!int.TryParse(uiApp.Application.VersionNumber, out var version)) return null;
        return version;
    }

    /// <summary>
    /// Returns true for an invalid id, for a missing or non-topography element, or when the sketch
    /// may have changed; otherwise the reference-point flag decides.
    /// </summary>
    private bool SomethingChanged(ReferenceGeometry referenceGeometry)
    {
        if (referenceGeometry.InitialElementId.Equals(ElementId.InvalidElementId))
        {
            return true;
        }
        
        if(_doc.GetElement(referenceGeometry.InitialElementId) is not TopographySurface) return true;

        if (!referenceGeometry.WasSketchPossiblyChanged)
        {
           return referenceGeometry.WereReferencePointsChanged;
        }

        return true;
    }

    private TopographySurface CreateThrowSiteRegionFromPointsAndCurves(
        Document doc,
        IList<XYZ> points, 
        IList<CurveLoop> loops)
    {
        var mesh = GetSiteSubRegionMesh(doc, points, loops);

        if (mesh == null)
        {
            return null;
        }

        return CreateFromMesh(doc, mesh);
    }

    private Mesh GetSiteSubRegionMesh(Document doc, IList<XYZ> points,  IList<CurveLoop> loops)
    {
        // The temporary surface and subregion exist only inside this subtransaction; the mesh is
        // read before RollBack, so nothing created here stays in the document.
        using var sub = new SubTransaction(doc);

        sub.Start();

        var temporallyTopo = TopographySurface.Create(doc, points);
        SiteSubRegion subRegion = SiteSubRegion.Create(doc, loops, temporallyTopo.Id);

        // Regeneration gives the new subregion's surface its geometry before GetMesh reads it.
        doc.Regenerate();

        var res = GetMesh(subRegion.TopographySurface);
        sub.RollBack();

        return res;
    }

    private Mesh GetMesh(TopographySurface topographySurface)
    {
        // Only the first Mesh in the geometry is used; if there is none, the result is null.
        var graphics = topographySurface.get_Geometry(new Options()).GetTransformed(Transform.Identity);
        return graphics.FirstOrDefault(x => x is Mesh) as Mesh;
    }

    private IList<PolymeshFacet> GetFacets(Mesh mesh)
    {
        return Enumerable.Range(0, mesh.NumTriangles)
            .Select(mesh.get_Triangle)
            .Select(GetPolymeshFacet)
            .Where(x=>x != null)
            .ToList();
    }

    private PolymeshFacet GetPolymeshFacet(Autodesk.Revit.DB.MeshTriangle meshTriangle)
    {
        var vertices = Enumerable.Range(0, 3).Select(meshTriangle.get_Vertex).ToList();
        
        // A triangle whose corners the comparer treats as duplicates is skipped. For example,
        // corners (0,0,0), (0,0,0), (1,0,0) give 2 distinct points.
        if(_rTreeXyzComparer.InitialiseAndDistinct(vertices).Count != 3) return null;

        return new PolymeshFacet(
            (int)meshTriangle.get_Index(0),
            (int)meshTriangle.get_Index(1),
            (int)meshTriangle.get_Index(2));
    }


    public TopographySurface MakeNotEditable(
        UIApplication uiApp, 
        TopographySurface topographySurface, 
        IList<Curve> sketchCurves)
    {
        var mesh = GetMesh(topographySurface);
        return CreateFromMesh(uiApp, mesh, sketchCurves);
    }

    private Mesh CutMeshByContours(UIApplication uiApp, Mesh initialMesh, IList<Curve> sketchCurves)
    {
        if (!sketchCurves.Any()) return initialMesh;

        try
        {
            var initialVertices = initialMesh.Vertices;

            // All vertices are flattened to the Z of the first curve's start point, so the inside
            // test runs in the sketch plane.
            var elevation = sketchCurves.FirstOrDefault()?.GetEndPoint(0).Z ?? 0;

            // Maps each flattened point back to its original vertex; two vertices giving equal
            // keys make ToDictionary throw, which the catch turns into null.
            var dict = initialVertices.ToDictionary(s => s.SetElevation(elevation), s => s);

            var plainVertices = dict.Select(s => s.Key).ToList();

            // Points inside or on the sketch border are restored to their original elevations
            // through the dictionary.
            var insideOrOnBorder = _isPointInsideDefiner.GetPointsInsideOrOnBorder(plainVertices, sketchCurves)
                .Select(s => dict[s]).ToList();

            // Sketch curves are lifted onto the mesh's top faces to form a 3D contour for
            // triangulation.
            var elevatedCurves = ElevateCurves(initialMesh, sketchCurves);

            var mesh = _contourTriangulator.Triangulate(uiApp.ActiveUIDocument.Document, elevatedCurves);

            // Adds the points where the original mesh border crosses the triangulated contour's
            // border, so the cut edge follows the terrain.
            var additionalPoints = GetAdditionalPoints(initialMesh, mesh);

            var allPoints = insideOrOnBorder.Concat(additionalPoints).ToList();

            // AllowModifyShape lets the added points reshape the contour mesh rather than only
            // being checked against it.
            var geomConverter = new EnvMesh(mesh, uiApp.Application.ShortCurveTolerance){AllowModifyShape = true};

            geomConverter.AddPoints(allPoints);

            return geomConverter.CreateMesh();
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Intersects the flattened borders of both meshes, then lifts each crossing onto the original
    /// mesh's top faces. Crossings that get a null elevation are dropped. The index pairing assumes
    /// Align returns one elevation per input point, in order.
    /// </summary>
    private IList<XYZ> GetAdditionalPoints(Mesh esh, Mesh mesh)
    {
        var flatPoints = _curveIntersector.GetInterPoints(
            GeomUtils.FlatCurves(_topoBordersAnalyser.GetAllCurves(esh).Cast<Curve>().ToList()).Where(x => x != null).ToList(),
            GeomUtils.FlatCurves(_topoBordersAnalyser.GetAllCurves(mesh).Cast<Curve>().ToList()).Where(x => x != null).ToList());

        var faces = _topographyTopFacesDefiner.Get(esh);

        var elevations = _pointsAligner.Align(flatPoints, faces);

        return flatPoints
            .Select((s, index) => new { s, index })
            .Where(s => elevations[s.index] != null)
            .Select(s => s.s.SetElevation(elevations[s.index].Value))
            .ToList();
    }

    /// <summary>
    /// OrderCurves2 groups the sketch curves into sets that are elevated separately and then
    /// concatenated.
    /// </summary>
    private IList<Curve> ElevateCurves(Mesh mesh, IList<Curve> sketchCurves)
    {
        var faces = _topographyTopFacesDefiner.Get(mesh);

        return sketchCurves
            .OrderCurves2()
            .ToList()
            .SelectMany(s => ElevateSetOfCurves(s, faces))
            .ToList();
    }

    private IEnumerable<Curve> ElevateSetOfCurves(IList<Curve> curves, IList<Face> faces)
    {
        // Curves that Align cannot place on a face come back null and are removed before the
        // remaining ends are merged.
        var elevated = _pointsAligner.Align(curves, faces);
        
        var filtered = elevated.Where(x => x != null).ToList();

        return _curvesEndMerger.MergeEnds(filtered);
    }
}
