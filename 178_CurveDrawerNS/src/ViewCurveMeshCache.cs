/*
 * Builds and caches, per Revit view, the triangle buffers that draw the current curves as solids
 * generated around each curve, for DirectContext3D drawing. Visualise(UIApplication) must run
 * first, because it creates the per-view dictionaries and resolves the colour.
 * Visualise(IList<Curve>) replaces the curves and marks every known view stale. Visualise(View)
 * rebuilds a view's buffer only when that view is stale or, in crop mode, its direction changed;
 * otherwise it returns the cached buffer. In crop mode the curves are clipped against the view's
 * crop regions and nudged toward the viewer. Curve replacement and buffer requests share a lock,
 * while the crop-mode flag is set outside it.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using MeshProcessing.Entities.DirectContextVisualisatorNS;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.DirectContext3D;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names
# pragma warning disable 1591

internal sealed class ViewCurveMeshCache : IDirectContextVisualiser
{
    private readonly IPointMapper _pointMapper;
    private readonly ISolidGenerator _solidGenerator;
    private readonly ILineDrawer _lineDrawer;
    private readonly IViewActivator _viewActivator;

    /// <summary>
    /// Buffers per view; a null entry exists only between first sight of a view and its first
    /// build.
    /// </summary>
    private Dictionary<ElementId, MultiCachedBuffer> _cache;

    private IList<Curve> _curves;
    /// <summary>
    /// Stale flag per view, set by Visualise(IList&lt;Curve&gt;) and cleared when the buffer is
    /// rebuilt.
    /// </summary>
    private Dictionary<ElementId, bool> _isInvalidated;
    private bool _ignoreViewCache;
    private Color _color = null;
    private UIApplication _uiapp;
    /// <summary>
    /// The direction each view's buffer was built for, compared only in crop mode.
    /// </summary>
    private Dictionary<ElementId, XYZ> _viewDirections;
    object _locker = new object();

    public ViewCurveMeshCache(
        IPointMapper pointMapper,
        ISolidGenerator solidGenerator,
        ILineDrawer lineDrawer,
        IViewActivator viewActivator)
    {
        _pointMapper = pointMapper;
        _solidGenerator = solidGenerator;
        _lineDrawer = lineDrawer;
        _viewActivator = viewActivator;
    }

    public void Visualise(UIApplication uiapp)
    {
        _uiapp = uiapp;
        _cache = new Dictionary<ElementId, MultiCachedBuffer>();
        _viewDirections = new Dictionary<ElementId, XYZ>();
        _isInvalidated = new Dictionary<ElementId, bool>();
        _ignoreViewCache = false;
        _color = _lineDrawer.ResolveStyle();
    }

    public void Visualise(IList<Curve> curves)
    {
        lock (_locker)
        {
            _curves = curves;

            // ToList copies the keys so the dictionary can be written during the loop. Views not
            // yet seen have no flag and are built on their first request anyway.
            foreach (var id in _isInvalidated.Keys.ToList())
            {
                _isInvalidated[id] = true;
            }
        }
    }

    public void Visualise(bool ignore)
    {
        _ignoreViewCache = ignore;
    }

    public MultiCachedBuffer Visualise(View currentView)
    {
        lock (_locker)
        {
            if (!_cache.ContainsKey(currentView.Id))
            {
                // A view seen for the first time gets placeholder entries and is marked stale, so
                // it is built below.
                _cache[currentView.Id] = null;
                _isInvalidated[currentView.Id] = true;
                _viewDirections[currentView.Id] = null;
            }
            // In crop mode the clipped result depends on view direction, so a rotated view
            // rebuilds. For example, a stored (0,0,1) and a current (0,0,2) normalize to the same
            // vector and reuse the cache, while (0,1,0) forces a rebuild.
            var viewDirectionChanged = _ignoreViewCache && !IsEqual(currentView.ViewDirection, _viewDirections[currentView.Id]);
            if (_isInvalidated[currentView.Id] || viewDirectionChanged)
            {
                _isInvalidated[currentView.Id] = false;
                _viewDirections[currentView.Id] = currentView.ViewDirection;
                var visData = CreateBuffer(currentView, _ignoreViewCache);
                _cache[currentView.Id] = visData;
            }
            return _cache[currentView.Id];
        }
    }

    private bool IsEqual(XYZ xyz1, XYZ xyz2)
    {
        // Null on either side counts as different, so a view with no stored direction rebuilds in
        // crop mode. Both vectors are normalized first, so only orientation matters.
        var equal = xyz1 == null || xyz2 == null ? false : xyz1.Normalize().IsAlmostEqualTo(xyz2.Normalize());
        return equal;
    }
    
    private MultiCachedBuffer CreateBuffer(View currentView, bool ignoreViewCache)
    {
        var curves = GetCurves(currentView, ignoreViewCache);
           
        // Read-only curves are left out of the buffer.
        List<VisualisationData> cachedData = curves
            .Where(curve => !curve.IsReadOnly)
            .SelectMany(ConstructVertexBuffer)
            .ToList();

        var cache = new MultiCachedBuffer(cachedData, false, _color, null);
        return cache;
    }

    private IList<Curve> GetCurves(View view, bool ignoreViewCache)
    {
        IList<Curve> originalCurves = _curves ?? new List<Curve>();
        // Outside crop mode, every view uses the curves as given.
        if (!ignoreViewCache) return originalCurves;
        if (!originalCurves.Any()) return new List<Curve>();

        var hiddenElements = _viewActivator.GetCropRegions(view);
        // With no crop regions there is nothing to clip against, so the original curves are drawn.
        if ( !hiddenElements.Any())
            return originalCurves;

        // Each curve is clipped by every region, and each curve-region pair contributes whatever
        // pieces ClipCurve returns.
        var projectedCurves = originalCurves
            .SelectMany(curve => hiddenElements.SelectMany(element => element.ClipCurve(curve, view.ViewDirection)))
            .ToList();
        // Moves projected curves 0.1 internal units toward the viewer, along ViewDirection, so
        // they are drawn in front of the surface they were projected onto.
        var translation = Transform.CreateTranslation(view.ViewDirection.Normalize() * 0.1);
        var translatedCurves = projectedCurves
            .Select(c => c.CreateTransformed(translation))
            .ToList();
        
        return translatedCurves;
    }

    private IList<VisualisationData> ConstructVertexBuffer(Curve curve)
    {
        // Width follows screen scale: at 0.02 model units per pixel the solid is 0.06 units wide,
        // about three pixels. An unknown scale falls back to 1, giving a width of 3.
        var scale = _pointMapper.GetModelUnitsPerPixel() ?? 1;
        var cylinderWidth = 3 * scale;
        IList<Solid> sweepParts = _solidGenerator.GenerateSolids(_uiapp, curve, cylinderWidth);

        IList<VisualisationData> visualisationDatas = sweepParts
            .SelectMany(CreateMeshes)
            .Select(CreateVisualisationData)
            .ToList();

        return visualisationDatas;
    }

    private IList<Mesh> CreateMeshes(Solid x)
    {
        // Each face of a solid is triangulated into its own mesh, so one solid yields one
        // visualisation entry per face.
        var meshes = x.Faces
            .Cast<Face>()
            .Select(y => y.Triangulate())
            .ToList();

        return meshes;
    }

    private VisualisationData CreateVisualisationData(Mesh mesh)
    {
        // Vertices keep the mesh's order, so the triangle indices below refer to them directly.
        var vertices = mesh.Vertices
            .Select(xyz => new VertexPosition(xyz))
            .Cast<Vertex>()
            .ToList();

        var indexes = Enumerable.Range(0, mesh.NumTriangles)
            .Select(mesh.get_Triangle)
            .Select(CreateIndexTriangle)
            .Cast<IndexPrimitive>()
            .ToList();

        var visualisationData = new VisualisationData(vertices, indexes);

        return visualisationData;
    }

    private IndexTriangle CreateIndexTriangle(MeshTriangle triangle)
    {
        // Revit returns triangle indices as unsigned values, which are cast to int for
        // IndexTriangle.
        var indexTriangle = new IndexTriangle(
            (int) triangle.get_Index(0), (int)triangle.get_Index(1), (int)triangle.get_Index(2));
        return indexTriangle;
    }
}
