/*
 * Indexes the curves of picked host or linked elements in per-surface R-trees and answers two
 * questions: which curve lies closest to a picked point, and which closed loop contains a given
 * curve. Each tree is built the first time a surface is queried and then cached; loops are cached
 * the same way. Cache entries are matched by element ids rather than by Reference instance.
 * Initialize must run before any query because every lookup reads the dictionaries, and after
 * Reset the queries fail until Initialize runs again.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.UI;
using RTree;

/// <summary>
/// An instance of this class indexes the curves of surfaces and resolves the curves and curve loops near picked points.
/// </summary>
internal sealed class LinkedCurveIndex : CurveResolver
{
    private readonly ActiveViewProvider volumeCalculationService;
    private readonly CurveAlignerBase toposolidService;
    private readonly CurveChainGrouper curveLoopsService;
    private readonly IPointTolerance curveTreeService;
    private readonly IZoomScaleCalculator activeViewService;
    private readonly ToposolidSettings versionAwareService;
    
    /// <summary>
    /// A mapping containing as keys the surface references, and as values a r-tree that contains the curves of this surface.
    /// </summary>
    private Dictionary<Reference, RTree<Curve>> surfaceMeshes;

    /// <summary>
    /// A mapping containing as keys the surface references, and as values the materialized curve loops as formed by the 
    /// surface's curves.
    /// </summary>
    private Dictionary<Reference, IList<HashSet<Curve>>> curveLoops;

    /// <summary>
    /// A mapping containing as keys the curves taken from linked models, and as values the link document that owns
    /// their graphics styles.
    /// </summary>
    private Dictionary<Curve, Document> linkedCurveDocuments;
    
    /// <summary>
    /// The document
    /// </summary>
    private Document document;

    /// <summary>
    /// The UI document
    /// </summary>
    private UIDocument uiDocument;

    /// <summary>
    /// Only stores the collaborators; the caches and documents stay unset until Initialize is
    /// called.
    /// </summary>
    public LinkedCurveIndex(IPointTolerance curveTreeService,
        CurveChainGrouper curveLoopsService,
        IZoomScaleCalculator activeViewService,
        ActiveViewProvider volumeCalculationService,
        ToposolidSettings versionAwareService,
        CurveAlignerBase toposolidService)
    {
        this.volumeCalculationService = volumeCalculationService;
        this.toposolidService = toposolidService;
        this.curveLoopsService = curveLoopsService;
        this.curveTreeService = curveTreeService;
        this.activeViewService = activeViewService;
        this.versionAwareService = versionAwareService;
    }

    /// <summary>
    /// Replaces every cache with an empty one, so nothing indexed for an earlier document is
    /// reused.
    /// </summary>
    public void Initialize(UIDocument arg)
    {
        document = arg.Document;
        uiDocument = arg;
        surfaceMeshes = new Dictionary<Reference, RTree<Curve>>();
        curveLoops = new Dictionary<Reference, IList<HashSet<Curve>>>();
        linkedCurveDocuments = new Dictionary<Curve, Document>();
    }

    /// <summary>
    /// Drops all caches; any later query dereferences a null dictionary until Initialize is called
    /// again.
    /// </summary>
    public void Reset()
    {
        surfaceMeshes = null;
        curveLoops = null;
        linkedCurveDocuments = null;
    }
    
    /// <summary>
    /// Uses the reference's GlobalPoint, the picked position in model coordinates, as the query
    /// point.
    /// </summary>
    public Curve CalcClosestCurveToWorldPoint(Reference reference)
    {
        var tree = GetSurfaceMesh(reference);
        if (tree == null)
        {
            return null;
        }
        
        return CalcClosestCurveToWorldPoint(tree, reference.GlobalPoint);
    }

    /// <summary>
    /// A cached loop is used only if it contains the curve; otherwise every loop of the surface is
    /// recomputed and the cached entry overwritten. The result is null when no loop contains the
    /// curve.
    /// </summary>
    public HashSet<Curve> GetBoundaryOfNearbyCurveLoop(Reference reference, Curve curve)
    {
        return 
            GetCachedBoundaryOfNearbyCurveLoop(reference, curve) 
            ??
            ComputeBoundaryOfNearbyCurveLoop(reference, curve);
    }

    /// <summary>
    /// Returns every indexed curve by querying the tree with its own bounds.
    /// </summary>
    public IList<Curve> GetCurves(Reference reference)
    {
        var data = GetSurfaceMesh(reference);
        var curves = data.Intersects(data.getBounds());
        return curves.ToList();
    }
    
    /// <summary>
    /// The fresh loops are stored under this reference, then read back through the id-based match,
    /// which can return an earlier entry whose key has the same element ids.
    /// </summary>
    private HashSet<Curve> ComputeBoundaryOfNearbyCurveLoop(Reference reference, Curve curve)
    {
        var tree = GetSurfaceMesh(reference);
        var curves = tree.Intersects(tree.getBounds()).ToList();
        var loops = GetClosedLoops(curves);
        
        curveLoops[reference] = loops.Select(loop => loop.ToHashSet()).ToList();
        return curveLoops.FirstOrDefault(kp => IsSurfaceReference(kp.Key, reference)).Value
            .FirstOrDefault(loop => loop.Contains(curve));
    }
    
    private IList<IList<Curve>> GetClosedLoops(List<Curve> curves)
    {
        return curveLoopsService.ComputeCurveLoops(curves);
    }

    /// <summary>
    /// Returns null when the surface has no cached loops or when none of its loops contains the
    /// curve.
    /// </summary>
    private HashSet<Curve> GetCachedBoundaryOfNearbyCurveLoop(Reference reference, Curve curve)
    {
        var curveLoop = curveLoops.FirstOrDefault(kp => IsSurfaceReference(kp.Key, reference)).Value;
        return curveLoop?.FirstOrDefault(loop => loop.Contains(curve));
    }
   
    /// <summary>
    /// Candidates come from a rectangle query around the point and are then filtered by exact
    /// distance. For example, with precision 0.5 and curves at distances 0.2, 0.4 and 0.7, the 0.7
    /// curve is dropped and the 0.2 curve is returned. On equal distances the later candidate wins,
    /// because the comparison is strict.
    /// </summary>
    private Curve CalcClosestCurveToWorldPoint(RTree<Curve> tree, XYZ point)
    {
        var viewDirection = uiDocument.ActiveGraphicalView;
        var precision = activeViewService.CalcAppropriatePrecision(uiDocument);
        var rectangle = curveTreeService.GenerateEnclosingRectangle(point, precision);
        var curves = tree.Intersects(rectangle).ToList();
        if (!curves.Any())
        {
            return null;
        }
        
        var projections = curves.Select(curve => (curve, dist: TryProject(curve, vec: point))).
            Where(input => input.dist != null).
            Where(input => input.dist <= precision).
            Where(input => IsCurveVisible(viewDirection, input.curve)).ToList();
        
        if (!projections.Any())
        {
            return null;
        }

        if (projections.Count == 1)
        {
            return projections.First().curve;
        }

        return projections.Aggregate((a, b) => a.dist < b.dist ? a : b).curve;
    }

    /// <summary>
    /// Curves copied from a link keep style ids that belong to the link document, so the style is
    /// resolved there. A curve whose style cannot be resolved counts as not visible.
    /// </summary>
    private bool IsCurveVisible(View viewDirection, Curve curve)
    {
        var styleDocument = linkedCurveDocuments.TryGetValue(curve, out var linkDocument) ? linkDocument : document;
        var graphicStyle = styleDocument.GetElement(curve.GraphicsStyleId) as GraphicsStyle;
        if (graphicStyle == null)
        {
            return false;
        }
        
        var hasHiddenStyle = viewDirection.GetCategoryHidden(graphicStyle.GraphicsStyleCategory.Id);
        return !hasHiddenStyle;
    }
    
    /// <summary>
    /// When Project throws for a curve, that curve gets null and the caller's filter drops it.
    /// </summary>
    private double? TryProject(Curve curve, XYZ vec)
    {
        try
        {
            var point = curve.Project(vec);
            return point.XYZPoint.DistanceTo(vec);
        }
        catch
        {
            return null;
        }
    }
    
    private RTree<Curve> GetSurfaceMesh(Reference reference)
    {
        return GetCachedSurfaceMesh(reference) ?? ComputeSurfaceMesh(reference);
    }
    
    /// <summary>
    /// Builds the tree from the extracted curves and stores it under this reference, so later picks
    /// on the same element reuse it.
    /// </summary>
    private RTree<Curve> ComputeSurfaceMesh(Reference reference)
    {
        var curvesFromElement = ExtractCurvesFromElement(reference);
        var curvesFromElementNoLink = GetCurvesFromTopographyElementIfTopographyElements(reference, curvesFromElement);
        var viewRectangle = curveTreeService.GenerateEnclosingRectangle(curvesFromElementNoLink, 0.001);
        surfaceMeshes[reference] = viewRectangle;
        return viewRectangle;
    }

    /// <summary>
    /// Toposolid curves go through the aligner together with the host document; curves of any other
    /// element are returned as an unchanged copy.
    /// </summary>
    private IList<Curve> GetCurvesFromTopographyElementIfTopographyElements(Reference referenceToElement,
        IList<Curve> curvesFromElement)
    {
        if (HasToBeProcessedToGetCurves(referenceToElement) == false)
        {
            return curvesFromElement.ToList();
        }
        
        return toposolidService.GetCurvesFromTopographyElement(document, referenceToElement, curvesFromElement);
    }

    /// <summary>
    /// A toposolid inside a link is always processed, but a host toposolid is processed only when
    /// the version check passes.
    /// </summary>
    private bool HasToBeProcessedToGetCurves(Reference referenceToElement)
    {
        var element = document.GetElement(referenceToElement);
        if (element is RevitLinkInstance rli)
        {
            var elementInLink = rli.GetLinkDocument().GetElement(referenceToElement.CreateReferenceInLink());
            return IsToposolid(elementInLink);
        }

        return versionAwareService.IsVersionLaterOrEqualThanRevit2023() && IsToposolid(element);
    }
    
    private bool IsToposolid(Element element)
    {
        return element is Toposolid;
    }
    
    /// <summary>
    /// Curves of a linked element arrive in link coordinates and are moved into host coordinates
    /// with the instance's total transform. Each moved curve is recorded with its link document so
    /// that its style can be found later.
    /// </summary>
    private IList<Curve> ExtractCurvesFromElement(Reference reference)
    {
        var element = document.GetElement(reference);
        if (element is RevitLinkInstance instance)
        {
            var elementInLink = instance.GetLinkDocument().GetElement(reference.CreateReferenceInLink());
            var result = ExtractCurvesFromElement(elementInLink);
            var tr = instance.GetTotalTransform();
            var transformed = result.Select(curve => curve.CreateTransformed(tr)).ToList();
            foreach (var curve in transformed)
            {
                linkedCurveDocuments[curve] = instance.GetLinkDocument();
            }
            return transformed;
        }
        return ExtractCurvesFromElement(element);
    }

    /// <summary>
    /// Keeps only top-level Curve and PolyLine objects; every other geometry object returned by
    /// get_Geometry, nested or not, is ignored.
    /// </summary>
    private IList<Curve> ExtractCurvesFromElement(Element element)
    {
        var geometryElement = GetGeoElt(element);
        var geoInfo = geometryElement.Where(geoObj => geoObj is Curve || geoObj is PolyLine);
        var flatCurves = geoInfo.SelectMany(CollectCurves);
        
        return flatCurves.ToList();
    }

    /// <summary>
    /// Toposolid geometry is read in the site view supplied by the provider, while other elements
    /// use default options.
    /// </summary>
    private GeometryElement GetGeoElt(Element instance)
    {
        if (versionAwareService.IsVersionLaterOrEqualThanRevit2023() && IsToposolid(instance))
        {
            var options = new Options() { View = volumeCalculationService.GetSiteView(document) };
            return instance.get_Geometry(options);
        }
        else
        {
            return instance.get_Geometry(new Options());
        }
        
    }

    /// <summary>
    /// Returns a copy of a single curve, splits a polyline into segments, and returns an empty list
    /// for anything else.
    /// </summary>
    private IList<Curve> CollectCurves(GeometryObject geoObj)
    {
        if (geoObj is Curve c)
        {
            return new List<Curve>() { c.Clone() };
        }
        else if (geoObj is PolyLine pl)
        {
            return ExtractCurvesFromPolyLine(pl);
        }
        else
        {
            return new List<Curve>();
        }
    }

    /// <summary>
    /// Builds one line between each pair of consecutive coordinates, so 4 points give at most 3
    /// lines. Each line inherits the polyline's graphics style so that the visibility check still
    /// works.
    /// </summary>
    private IList<Curve> ExtractCurvesFromPolyLine(PolyLine polyLine)
    {
        var pointList = polyLine.GetCoordinates();
        var list = new List<Curve>();
        var graphicsStyleId = polyLine.GraphicsStyleId;
        
        for (int i = 0; i < pointList.Count - 1; i++)
        {
            var a = pointList[i];
            var b = pointList[i + 1];
            const double Epsilon = 0.0032808398950131233;

            // Segments shorter than Epsilon are skipped, so near-duplicate points produce no line.
            if ((a.DistanceTo(b)) >= Epsilon)
            {
                var curve = Line.CreateBound(a, b);
                curve.SetGraphicsStyleId(graphicsStyleId);
                list.Add(curve);
            }
        }

        return list;
    }

    /// <summary>
    /// FirstOrDefault on a dictionary yields a default pair with a null key when nothing matches,
    /// which marks a miss. The search is a linear scan over all entries.
    /// </summary>
    private RTree<Curve> GetCachedSurfaceMesh(Reference reference)
    {
        var entry = surfaceMeshes.FirstOrDefault(rtree => IsSurfaceReference(rtree.Key, reference));
        return entry.Key == null ? 
            null : entry.Value;
    }
    
    /// <summary>
    /// Compares only the host and linked element ids, so any two references to the same element
    /// share one cache entry whatever point or face they hit.
    /// </summary>
    private bool IsSurfaceReference(Reference left, Reference right)
    {
        return left.ElementId.Equals(right.ElementId) && left.LinkedElementId.Equals(right.LinkedElementId);
    }
}
