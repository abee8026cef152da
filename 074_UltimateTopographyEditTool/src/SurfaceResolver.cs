/*
 * Turns picks in a Revit model into topography points and the curve chains found on element faces,
 * keeping a per-document cache of those chains. GetCurveAt and GetSurfaceAt look a reference up in
 * _pointToFacesMap and, on a miss, collect chains through the IElementCollector4, moving them into
 * host coordinates for linked elements. The result is also stored under references of elements
 * joined end to end. ResolvePoint reuses a marker or curve point within 1e-05, or else creates a
 * marker raised by the configured height and remembers the picked position. SetDocument creates
 * all state and must come first; ClearUp deletes the created elements, and Complete deletes curve
 * elements, updates markers and moves raised points back into place.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class SurfaceResolver : IPointResolver
{
    /// <summary>
    /// Cache from a reference to the curve chains of its element. Lookups compare ElementId and
    /// LinkedElementId, not the Reference itself, and joined elements share one list instance.
    /// </summary>
    private Dictionary<Reference, IList<CurveChain>> _pointToFacesMap;
    private IElementCollector4 _activeViewSettingsChanger;
    private readonly ISelectionFilterFactory _elementFilterForCreationOfPointsOnFaces;
    /// <summary>
    /// Markers made by ResolvePoint when nothing exists at a position. Only those with a non-null
    /// Id count as active.
    /// </summary>
    private IList<ITopoPoint> _holder;
    private Document _document;
    /// <summary>
    /// Maps each raised marker to the picked position it came from, so FixTheAbovePointPosition can
    /// restore the height offset.
    /// </summary>
    private Dictionary<ITopoPoint, XYZ> _SlaveToMaster;
    public SurfaceResolver(IElementCollector4 i, ISelectionFilterFactory x)
    {
        _activeViewSettingsChanger = i;
        _elementFilterForCreationOfPointsOnFaces = x;
    }
    /// <summary>
    /// Needs SetDocument first, because _document is used to find the element. Returns null when no
    /// cached or collected chain passes CanReturnPointOnFaces.
    /// </summary>
    public TopoCurve GetCurveAt(Reference i)
    {           
        var hostPointOnFace = GetHostPointOnFace(i, _document.GetElement(i));
        if (hostPointOnFace == null)
        {
            return null;
        }
        return hostPointOnFace.GetNearestCurve(i.GlobalPoint);
    }

    /// <summary>
    /// Uses the cache first and collects only on a miss. Of the chains that pass the filter, it
    /// takes the one closest to the picked point: chains at 2.0 and 0.5 give the 0.5 chain. The
    /// result is null if none pass.
    /// </summary>
    private CurveChain GetHostPointOnFace(Reference i, Element x)
    {
        var pointOnFaces = GetHostPointOnFaces(i);
        if (pointOnFaces == null)
        {
            pointOnFaces = GetNewPointOnFaces(i, x);
        }
        var globalPoint = i.GlobalPoint;
        return pointOnFaces.Where(CanReturnPointOnFaces).OrderBy(h => h.GetMinDistance(globalPoint)).FirstOrDefault();
    }

    /// <summary>
    /// Open chains always pass. Closed chains pass only when settings show slave points.
    /// </summary>
    private bool CanReturnPointOnFaces(CurveChain i)
    {
        if (ServiceLocator.GetSettings().IsShowSlavePoints())
        {
            return true;
        }
        return !i.IsClosed();
    }

    private IList<CurveChain> GetNewPointOnFaces(Reference i, Element x)
    {
        var pointOnFaces = FindHostFaces(i, x);
        TryAddPointToFacesMap(i, pointOnFaces, x);
        return pointOnFaces;
    }

    /// <summary>
    /// When the picked element passes the selection filter, the same chain list is registered under
    /// a reference for every element reached through end joins, the picked one included. A later
    /// pick on any of them then hits the cache. Otherwise only the picked reference is added, and
    /// existing keys are never overwritten.
    /// </summary>
    private void TryAddPointToFacesMap(Reference i, IList<CurveChain> x, Element y)
    {
        var linkInstance = y as RevitLinkInstance;
        bool isElementFromTheLinkFile = linkInstance != null;
        Document owner = isElementFromTheLinkFile ? linkInstance.GetLinkDocument() : y.Document;
        IEnumerable<Reference> filteredReference;
        // For a link instance, ElementId names the instance itself, while LinkedElementId names
        // the element inside the link document.
        ElementId elementId = isElementFromTheLinkFile ? i.LinkedElementId : i.ElementId;
        if (_elementFilterForCreationOfPointsOnFaces.CreateFilter().PassesFilter(owner.GetElement(elementId)))
        {
            var relatedGeometryElementIds = GetRelatedGeometryElementIds(owner.GetElement(elementId));
            var relatedGeometryElements = relatedGeometryElementIds.Select(owner.GetElement);
            var relatedReferences = relatedGeometryElements.Select(h => new Reference(h));
            if (isElementFromTheLinkFile)
            {
                // References built from link-document elements are turned into link references so
                // their ids match picks made through the instance.
                filteredReference = relatedReferences.Select(h => h.CreateLinkReference(linkInstance));
            }
            else
            {
                filteredReference = relatedReferences;
            }
            foreach (var filteredRef in filteredReference)
            {
                if (!_pointToFacesMap.ContainsKey(filteredRef))
                {
                    _pointToFacesMap.Add(filteredRef, x);
                }
            }
        }
        else if (!_pointToFacesMap.ContainsKey(i))
        {
            _pointToFacesMap.Add(i, x);
        }
    }

    /// <summary>
    /// Depth-first walk over elements joined at the ends of bound, non-cyclic location curves. The
    /// start element is always included, even without a location curve. A neighbour is pushed only
    /// if not yet visited, accepted by the filter, curve-located, and sharing an end point.
    /// </summary>
    private IEnumerable<ElementId> GetRelatedGeometryElementIds(Element i)
    {
        HashSet<ElementId> relatedGeometryElements = new HashSet<ElementId>();
        Stack<Element> elementsToImplement = new Stack<Element>();
        elementsToImplement.Push(i);
        while (elementsToImplement.Count > 0)
        {
            LocationCurve relatedCurveByPoints;

            var element = elementsToImplement.Pop();
            relatedGeometryElements.Add(element.Id);
            relatedCurveByPoints = element.Location as LocationCurve;
            if (relatedCurveByPoints != null &&
                relatedCurveByPoints.Curve.IsBound &&
                !relatedCurveByPoints.Curve.IsCyclic)
            {
                // Indices 0 and 1 are the start and end of the curve for get_ElementsAtJoin.
                foreach (var elementRelatedByPoints in Enumerable.Range(0, 2)
                                                             .SelectMany(e => relatedCurveByPoints.get_ElementsAtJoin(e).Cast<Element>())
                                                             .Where(j => !relatedGeometryElements.Contains(j.Id))
                                                             .Where(_elementFilterForCreationOfPointsOnFaces.CreateFilter().PassesFilter)
                                                             .Where(j => j.Location is LocationCurve)
                                                             .Where(j => IsRelatedByGeometry(relatedCurveByPoints, j.Location as LocationCurve)))
                {
                    elementsToImplement.Push(elementRelatedByPoints);
                }
            }
        }
        return relatedGeometryElements;
    }

    /// <summary>
    /// Makes four end-to-end comparisons and returns true when any end of one curve nearly
    /// coincides with any end of the other.
    /// </summary>
    private bool IsRelatedByGeometry(LocationCurve i, LocationCurve x)
    {
        var firstRelatedPoints = Enumerable.Range(0, 2).Select(i.Curve.GetEndPoint).ToList();
        var secondRelatedPoints = Enumerable.Range(0, 2).Select(x.Curve.GetEndPoint).ToList();
        return firstRelatedPoints.Any(h => secondRelatedPoints.Any(g => h.IsAlmostEqualTo(g)));
    }

    /// <summary>
    /// A linked element is read from the link document, and each chain is moved into host
    /// coordinates with the link's total transform.
    /// </summary>
    private IList<CurveChain> FindHostFaces(Reference i, Element x)
    {
        var linkInstance = x as RevitLinkInstance;
        if (linkInstance == null) return _activeViewSettingsChanger.CollectElements(x);
        var g = linkInstance.GetLinkDocument().GetElement(i.LinkedElementId);
        var transformLinks = linkInstance.GetTotalTransform();
        return _activeViewSettingsChanger.CollectElements(g).Select(h => h.TransformCurves(transformLinks)).ToList();
    }

    private IList<CurveChain> GetHostPointOnFaces(Reference i)
    {
        // Matching on both ids means any reference to the same element pair finds the cached list.
        var pointToFacesPair = _pointToFacesMap.FirstOrDefault(h => HasEqualElementAndPointIds(i, h.Key));
        // A default KeyValuePair has a null key and value, so equality with it marks "not found".
        if (!pointToFacesPair.Equals(default(KeyValuePair<Reference, IList<CurveChain>>)))
        {
            return pointToFacesPair.Value;
        }

        return null;
    }

    private bool HasEqualElementAndPointIds(Reference i, Reference x)
    {
        return i.ElementId.Equals(x.ElementId) && i.LinkedElementId.Equals(x.LinkedElementId);
    }

    public CurveChain GetSurfaceAt(Reference i)
    {
        return GetHostPointOnFace(i, _document.GetElement(i));
    }

    /// <summary>
    /// Order of lookup: markers already created, then points on cached curves, and only then a new
    /// raised marker.
    /// </summary>
    public ITopoPoint ResolvePoint(XYZ i)
    {
        return GetPoint(i) ?? GetExistingPoint(i) ?? GetSlavePoint(i);
    }

    private ITopoPoint GetPoint(XYZ i)
    {
        // Searches all markers, including those whose Id is null.
        return _holder.FirstOrDefault(h => h.GetPosition().DistanceTo(i) < 1e-05);
    }

    private ITopoPoint GetExistingPoint(XYZ i)
    {
        return GetAllExistingPointsOnFaces().FirstOrDefault(h => h.GetPosition().DistanceTo(i) < 1e-05);
    }

    /// <summary>
    /// Starts a fresh cache, marker list and raised-point map for the given document.
    /// </summary>
    public void SetDocument(Document i)
    {
        _document = i;
        _pointToFacesMap = new Dictionary<Reference, IList<CurveChain>>();
        _holder = new List<ITopoPoint>();
        _SlaveToMaster = new Dictionary<ITopoPoint, XYZ>();
    }

    public IList<ITopoPoint> GetAllTopoPoints()
    {
        var pointsOnFaces = GetAllExistingPointsOnFaces().ToList();
        var newPoints = GetNewPoints();
        // Returns existing curve points plus fresh copies of active markers at the same positions,
        // sorted highest Z first.
        return pointsOnFaces.Concat(newPoints).OrderByDescending(h => h.GetPosition().Z).ToList();
    }

    public void ClearUp()
    {
        // Curve-related elements are deleted first; then the marker elements are deleted and the
        // marker list and map reset.
        DeleteUnusedPoints();
        DeleteSlavePoints();
    }

    public void Complete()
    {
        // Curve elements are deleted before markers are updated, and raised points are
        // repositioned last.
        DeleteCurveElementsAndUpdateMarkers();
        FixTheAbovePointPosition();
    }

    public bool CanSetPoints()
    {
        return GetAllExistingPointsOnFaces().Any() || GetActiveNewPoints().Any();
    }

    /// <summary>
    /// Each active raised point is moved to its master plus the height. With master (0,0,10) and
    /// height 2 the target is (0,0,12); a point now at (0,0,11) moves by (0,0,1), because MoveTo
    /// gets the difference from the current position.
    /// </summary>
    private void FixTheAbovePointPosition()
    {
        foreach (var point in GetActiveNewPoints())
        {
            if (_SlaveToMaster.ContainsKey(point))
            {
                var locationFixedPoints = _SlaveToMaster[point] + (XYZ.BasisZ * ServiceLocator.GetSettings().GetHeightForSlaveFixPoint());
                point.MoveTo(null, locationFixedPoints - point.GetPosition());
            }
        }
    }

    private IEnumerable<ITopoPoint> GetActiveNewPoints()
    {
        // Markers without an Id have no element behind them; ToList takes a snapshot.
        return _holder.Where(h => h.Id != null).ToList();
    }

    private void DeleteCurveElementsAndUpdateMarkers()
    {
        IList<TopoCurve> curves = GetAllExistingCurves();
        // InvalidElementId entries are dropped so Delete only receives real ids.
        List<ElementId> elementIds = curves.SelectMany(h => h.CollectElementIds()).Where(h => h != ElementId.InvalidElementId).ToList();
        if (CollectionHelper.HasItems(elementIds))
        {
            _document.Delete(elementIds);
        }
        foreach (var curve in curves)
        {
            curve.UpdateMarkers(ServiceLocator.GetSettings().GetHeightForSlaveFixPoint());
        }
    }

    private void DeleteSlavePoints()
    {
        // Resetting both collections afterwards means the next ResolvePoint creates new markers
        // instead of reusing deleted ones.
        List<ElementId> slavePoints = _holder.Select(h => h.Id).Where(h => h != null).ToList();
        if (CollectionHelper.HasItems(slavePoints))
        {
            _document.Delete(slavePoints);
        }
        _holder = new List<ITopoPoint>();
        _SlaveToMaster = new Dictionary<ITopoPoint, XYZ>();
    }

    private void DeleteUnusedPoints()
    {
        // Collects element ids from every curve in every cached chain, skipping null curves, null
        // ids and InvalidElementId. The cache itself is kept.
        List<ElementId> points = _pointToFacesMap.SelectMany(h => h.Value.SelectMany(g => g.GetCurves()))
                                                 .Where(h => h != null)
                                                 .ToList()
                                                 .SelectMany(h => h.CollectElementIds())
                                                 .Where(h => h != null && h != ElementId.InvalidElementId)
                                                 .ToList();
        if (CollectionHelper.HasItems(points))
        {
            _document.Delete(points);
        }
    }

    private IList<TopoCurve> GetAllExistingCurves()
    {
        return _pointToFacesMap.SelectMany(h => h.Value).SelectMany(h => h.GetCurves()).Where(h => h != null).ToList();
    }

    private IList<ITopoPoint> GetAllExistingPointsOnFaces()
    {
        return GetAllExistingCurves().SelectMany(h => h.GetPoints()).Where(h => h != null).ToList();
    }

    private IList<ITopoPoint> GetNewPoints()
    {
        // Only markers with an Id are copied, each as a new TopoPointMarker at the same position.
        return _holder.Where(h => h.Id != null).Select(CreateMarkerCopy).Cast<ITopoPoint>().ToList();
    }

    private TopoPointMarker CreateMarkerCopy(ITopoPoint i)
    {
        return new TopoPointMarker(_document, i.GetPosition());
    }

    private ITopoPoint GetSlavePoint(XYZ i)
    {
        // For a pick at (5,5,0) with height 3, the marker is created at (5,5,3) and recorded
        // against (5,5,0).
        ITopoPoint pointAbove = PlaceSlavePointAbove(i);
        _SlaveToMaster.Add(pointAbove, i);
        return pointAbove;
    }

    private ITopoPoint PlaceSlavePointAbove(XYZ i)
    {
        var point = i + (XYZ.BasisZ * ServiceLocator.GetSettings().GetHeightForSlaveFixPoint());
        var newPoint = GetNewPoint(point);
        return newPoint;
    }

    private ITopoPoint GetNewPoint(XYZ i)
    {
        TopoPointMarker freePoint = new TopoPointMarker(_document, i);
        // Registering the marker in _holder is what lets GetPoint, ClearUp and Complete see it.
        _holder.Add(freePoint);
        return freePoint;
    }
}
