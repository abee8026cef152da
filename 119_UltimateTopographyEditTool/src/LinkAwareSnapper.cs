/*
 * Snaps picked points to chains of curves taken from elements in the host model or in a Revit
 * link, and creates raised profile points where no snap exists. Chains are built per picked
 * element and cached in chainsByReference, so later picks on the same element, or on any element
 * joined to it end to end, reuse them. PickPoint(Document) must run first because it sets the
 * document and creates all three collections. FinishPicking then writes the snapped and created
 * points and deletes the preview elements, while CancelPicking writes the preview points and moves
 * created points back to their starting heights.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class LinkAwareSnapper : IPointPicker2
{
    /// <summary>
    /// One chain list can sit under several keys, since RegisterChains files it under every joined
    /// element.
    /// </summary>
    private Dictionary<Autodesk.Revit.DB.Reference, System.Collections.Generic.IList<CurveChain>> chainsByReference;
    private IElementCurveSource curveSource;
    private readonly ISelectionFilterFactory filterFactory;
    private readonly IProfileEditor profileEditor;
    private readonly IPointFactory pointFactory;
    private readonly ICurveWriter curveWriter;
    private System.Collections.Generic.IList<IProfilePoint> createdPoints;
    private Document document;
    /// <summary>
    /// Holds each created point's unraised pick position, which CancelPicking uses to put the point
    /// back.
    /// </summary>
    private Dictionary<IProfilePoint, Autodesk.Revit.DB.XYZ> originalPositions;
    public LinkAwareSnapper(IElementCurveSource curveSource, ISelectionFilterFactory filterFactory, IProfileEditor profileEditor, IPointFactory pointFactory, ICurveWriter curveWriter)
    {
        this.curveSource = curveSource;
        this.filterFactory = filterFactory;
        this.profileEditor = profileEditor;
        this.pointFactory = pointFactory;
        this.curveWriter = curveWriter;
    }
    /// <summary>
    /// Returns null when the element yields no chain, or no chain passes the closed-loop setting;
    /// otherwise returns the chain's curve nearest the reference's global point.
    /// </summary>
    public CurvePreview GetPoint(Autodesk.Revit.DB.Reference reference)
    {
        CurveChain chain = FindClosestChain(reference, document.GetElement(reference));
        if (chain == null)
        {
            return null;
        }
        return chain.GetClosestCurve(reference.GlobalPoint);
    }
    private CurveChain FindClosestChain(Autodesk.Revit.DB.Reference reference, Autodesk.Revit.DB.Element element)
    {
        // A cache miss builds and registers chains. Later picks on the element, or on a joined
        // element, then reuse them.
        System.Collections.Generic.IList<CurveChain> chains = FindChains(reference);
        if (chains == null)
        {
            chains = LoadChains(reference, element);
        }
        Autodesk.Revit.DB.XYZ point = reference.GlobalPoint;
        // An empty or fully filtered list gives null.
        return chains.Where(IsChainAllowed).OrderBy(chain => chain.GetDistance(point)).FirstOrDefault();
    }
    private bool IsChainAllowed(CurveChain chain)
    {
        if (ServiceContainer.GetSettings().AllowClosedLoops())
        {
            return true;
        }
        return !chain.IsClosedLoop();
    }
    private System.Collections.Generic.IList<CurveChain> LoadChains(Autodesk.Revit.DB.Reference reference, Autodesk.Revit.DB.Element element)
    {
        System.Collections.Generic.IList<CurveChain> chains = GetChains(reference, element);
        RegisterChains(reference, chains, element);
        return chains;
    }
    /// <summary>
    /// For a link instance the filtered element and its id come from the link document, using
    /// LinkedElementId. The connected references are then turned back into link references so their
    /// keys match later picks through the link. An element the filter rejects is stored only under
    /// the picked reference. Existing keys are kept, so the first chains registered for an element
    /// win.
    /// </summary>
    private void RegisterChains(Autodesk.Revit.DB.Reference reference, System.Collections.Generic.IList<CurveChain> chains, Autodesk.Revit.DB.Element element)
    {
        RevitLinkInstance link = element as RevitLinkInstance;
        bool isLinked = link != null;
        Document source = (isLinked) ? link.GetLinkDocument() : element.Document;
        ElementId id = ((isLinked) ? (reference.LinkedElementId) : (reference.ElementId));
        if (filterFactory.CreateFilter().PassesFilter(source.GetElement(id)))
        {
            IEnumerable<Reference> references = CollectConnectedElements(source.GetElement(id))
                .Select(source.GetElement)
                .Select(connected => new Reference(connected));
            if (isLinked)
            {
                references = references.Select(connected =>
                {
                    return connected.CreateLinkReference(link);
                });
            }
            foreach (Reference connected in references)
            {
                if (!chainsByReference.ContainsKey(connected))
                {
                    chainsByReference.Add(connected, chains);
                }
            }
        }
        else if (!chainsByReference.ContainsKey(reference))
        {
            chainsByReference.Add(reference, chains);
        }
    }
    /// <summary>
    /// Depth-first walk over elements joined at either end of a bound, open location curve. It
    /// follows only neighbours that pass the selection filter, have a location curve and share an
    /// end point. The start element's id is always in the result, even when it has no location
    /// curve.
    /// </summary>
    private IEnumerable<ElementId> CollectConnectedElements(Autodesk.Revit.DB.Element element)
    {
        HashSet<ElementId> visited = new HashSet<ElementId>();
        Stack<Autodesk.Revit.DB.Element> pending = new Stack<Autodesk.Revit.DB.Element>();
        pending.Push(element);
        while (pending.Count > 0)
        {
            Autodesk.Revit.DB.Element current = pending.Pop();
            // Ids are marked on pop, so an element can be pushed twice before it is visited. The
            // HashSet still keeps each id once in the result.
            visited.Add(current.Id);
            Autodesk.Revit.DB.LocationCurve location = current.Location as Autodesk.Revit.DB.LocationCurve;
            if (location != null && location.Curve.IsBound && !location.Curve.IsClosed)
            {
                foreach (Autodesk.Revit.DB.Element connected in Enumerable.Range(0, 2)
                                    .SelectMany(end => location.get_ElementsAtJoin(end).Cast<Autodesk.Revit.DB.Element>())
                                    .Where(candidate => !visited.Contains(candidate.Id))
                                    .Where(filterFactory.CreateFilter().PassesFilter)
                                    .Where(candidate => candidate.Location is LocationCurve)
                                    .Where(candidate => SharesEndPoint(location, candidate.Location as LocationCurve)))
                {
                    pending.Push(connected);
                }
            }
        }
        return visited;
    }
    /// <summary>
    /// Compares all four end pairs using Revit's IsAlmostEqualTo tolerance. For example, a wall
    /// ending at (10,0,0) and one starting at (10,0,0) match. A wall that meets another mid-span
    /// does not.
    /// </summary>
    private bool SharesEndPoint(LocationCurve first, LocationCurve second)
    {
        System.Collections.Generic.List<Autodesk.Revit.DB.XYZ> firstEnds = Enumerable.Range(0, 2).Select(first.Curve.GetEndPoint).ToList();
        System.Collections.Generic.List<Autodesk.Revit.DB.XYZ> secondEnds = Enumerable.Range(0, 2).Select(second.Curve.GetEndPoint).ToList();
        return firstEnds.Any(firstEnd =>
        {
            return secondEnds.Any(secondEnd => firstEnd.IsAlmostEqualTo(secondEnd));
        });
    }
    private System.Collections.Generic.IList<CurveChain> GetChains(Autodesk.Revit.DB.Reference reference, Autodesk.Revit.DB.Element element)
    {
        if (!(element is RevitLinkInstance))
        {
            return curveSource.GetCurveChains(element);
        }
        RevitLinkInstance link = element as RevitLinkInstance;
        // A linked element is read from the link document, and its chains are moved by the link's
        // total transform so they lie in host coordinates like the pick point.
        Autodesk.Revit.DB.Element linked = link.GetLinkDocument().GetElement(reference.LinkedElementId);
        Autodesk.Revit.DB.Transform transform = link.GetTotalTransform();
        return curveSource.GetCurveChains(linked).Select(chain =>
        {
            return chain.CreateTransformed(transform);
        }).ToList();
    }
    private System.Collections.Generic.IList<CurveChain> FindChains(Autodesk.Revit.DB.Reference reference)
    {
        // Matches by element id and linked element id, so a new Reference object for an already
        // seen element still finds its entry. Linear search over all entries.
        System.Collections.Generic.KeyValuePair<Autodesk.Revit.DB.Reference, System.Collections.Generic.IList<CurveChain>> entry = chainsByReference.FirstOrDefault(candidate => IsSameReference(reference, candidate.Key));
        // FirstOrDefault returns an entry with null key and value when nothing matches. That entry
        // is detected here and reported as null.
        if (entry.Equals(default(System.Collections.Generic.KeyValuePair<Autodesk.Revit.DB.Reference, System.Collections.Generic.IList<CurveChain>>)))
        {
            return null;
        }
        return entry.Value;
    }
    private bool IsSameReference(Autodesk.Revit.DB.Reference first, Autodesk.Revit.DB.Reference second)
    {
        return first.ElementId.Equals(second.ElementId) && first.LinkedElementId.Equals(second.LinkedElementId);
    }
    public CurveChain GetCurveChain(Autodesk.Revit.DB.Reference reference)
    {
        return FindClosestChain(reference, document.GetElement(reference));
    }
    /// <summary>
    /// First looks for an earlier created point, then a preview curve point, each within 1E-05 of
    /// the pick. Only when neither exists is a new raised point created.
    /// </summary>
    public IProfilePoint PickPoint(Autodesk.Revit.DB.XYZ point)
    {
        return FindCreatedPoint(point) ?? FindCurvePoint(point) ?? CreateOffsetPoint(point);
    }
    private IProfilePoint FindCurvePoint(Autodesk.Revit.DB.XYZ point)
    {
        return GetCurvePoints().FirstOrDefault(candidate => candidate.GetPosition().DistanceTo(point) < 1E-05);
    }
    /// <summary>
    /// Starts a session. This sets the document and empties the cache, the created points and their
    /// original positions.
    /// </summary>
    public void PickPoint(Autodesk.Revit.DB.Document document)
    {
        this.document = document;
        chainsByReference = new Dictionary<Autodesk.Revit.DB.Reference, System.Collections.Generic.IList<CurveChain>>();
        createdPoints = new System.Collections.Generic.List<IProfilePoint>();
        originalPositions = new Dictionary<IProfilePoint, Autodesk.Revit.DB.XYZ>();
    }
    public void FinishPicking()
    {
        // Preview snap points are read and written before the preview elements are deleted.
        DeletePreviews();
        SaveCreatedPoints();
    }
    public System.Collections.Generic.IList<IProfilePoint> GetAllSnaps()
    {
        // Curve points are converted to snaps, and created points that are no longer valid are
        // rebuilt at their stored positions. Both are returned highest first.
        System.Collections.Generic.IList<IProfilePoint> curvePoints = GetCurvePoints().Select(point => point.ToSnap()).ToList();
        System.Collections.Generic.IList<IProfilePoint> recreatedPoints = RecreateInvalidPoints();
        return MergeByElevation(curvePoints, recreatedPoints);
    }
    public void CancelPicking()
    {
        ResetCurvePreviews();
        ResetCreatedPoints();
    }
    public bool HasPoints()
    {
        return GetCurvePoints().Any() || GetValidCreatedPoints().Any();
    }
    private void ResetCreatedPoints()
    {
        System.Collections.Generic.IEnumerable<IProfilePoint> points = GetValidCreatedPoints();
        // All created points are moved while surface updates are suspended.
        using (profileEditor.GetSurface().SuspendUpdates())
        {
            foreach (IProfilePoint point in points)
            {
                if (originalPositions.ContainsKey(point))
                {
                    // Target is the original pick raised by the current offset. For example,
                    // original (5,5,0), offset 2 and current (5,5,7) give a move of (0,0,-5).
                    Autodesk.Revit.DB.XYZ target = originalPositions[point] + Autodesk.Revit.DB.XYZ.BasisZ * ServiceContainer.GetSettings().GetElevationOffset();
                    point.MoveBy(null, target - point.GetPosition());
                }
            }
        }
    }
    private System.Collections.Generic.IEnumerable<IProfilePoint> GetValidCreatedPoints()
    {
        // ToList takes a snapshot, so later changes to createdPoints do not affect callers.
        return createdPoints.Where(point => point != null && point.IsValidObject).ToList();
    }
    private void ResetCurvePreviews()
    {
        // Writes the preview points back, then sets each preview's marker offset to the current
        // elevation offset.
        System.Collections.Generic.IList<CurvePreview> previews = GetCurvePreviews();
        System.Collections.Generic.List<IProfilePoint> points = previews.SelectMany(preview => preview.GetPoints()).ToList();
        curveWriter.WriteProfilePoints(document, points);
        foreach (CurvePreview preview in previews)
        {
            preview.SetMarkerOffset(ServiceContainer.GetSettings().GetElevationOffset());
        }
    }
    private System.Collections.Generic.IList<IProfilePoint> MergeByElevation(System.Collections.Generic.IList<IProfilePoint> first, System.Collections.Generic.IList<IProfilePoint> second)
    {
        // Not a sorted merge: both lists are joined and fully sorted by descending Z. For example,
        // Z values 3,1 and 2 give 3,2,1.
        return first.Concat(second).OrderByDescending(point => point.GetPosition().Z).ToList();
    }
    private System.Collections.Generic.IList<IProfilePoint> RecreateInvalidPoints()
    {
        // Rebuilt points are not added to createdPoints or originalPositions.
        return createdPoints.Where(point => point != null && !point.IsValidObject).Select(RecreatePoint).ToList();
    }
    private System.Collections.Generic.IList<IProfilePoint> GetCurvePoints()
    {
        return GetCurvePreviews().SelectMany(preview => preview.GetPoints()).Where(point => point != null && point.IsValidObject).ToList();
    }
    private System.Collections.Generic.IList<CurvePreview> GetCurvePreviews()
    {
        // Distinct removes repeats that arise because one chain list is registered under several
        // references.
        return chainsByReference.SelectMany(entry => entry.Value).SelectMany(chain => chain.GetCurves()).Where(preview => preview != null).Distinct().ToList();
    }
    private void SaveCreatedPoints()
    {
        curveWriter.WriteProfilePoints(document, createdPoints);
        // Both collections are replaced after writing, so a later FinishPicking does not write
        // these points again and cancel has nothing to restore.
        createdPoints = new System.Collections.Generic.List<IProfilePoint>();
        originalPositions = new Dictionary<IProfilePoint, Autodesk.Revit.DB.XYZ>();
    }
    private void DeletePreviews()
    {
        System.Collections.Generic.List<CurvePreview> previews = chainsByReference.SelectMany(entry => entry.Value.SelectMany(chain => chain.GetCurves())).Where(preview => preview != null).ToList();
        System.Collections.Generic.List<IProfilePoint> points = previews.SelectMany(preview => preview.GetSnapPoints()).ToList();
        curveWriter.WriteProfilePoints(document, points);
        // Only ids that still resolve to a valid element are deleted, and Delete is skipped when
        // none remain.
        System.Collections.Generic.List<Autodesk.Revit.DB.ElementId> ids = previews.Select(preview => preview.GetElementId()).Where(IsExistingElement).ToList();
        if (!CollectionHelper.IsNullOrEmpty(ids))
        {
            document.Delete(ids);
        }
    }
    /// <summary>
    /// Returns false for a null id, the invalid id, or an id whose element is missing or no longer
    /// valid.
    /// </summary>
    private bool IsExistingElement(Autodesk.Revit.DB.Document document, Autodesk.Revit.DB.ElementId id)
    {
        if (id == null)
        {
            return false;
        }
        if (id.Equals(Autodesk.Revit.DB.ElementId.InvalidElementId))
        {
            return false;
        }
        return document.GetElement(id)?.IsValidObject ?? false;
    }
    private IProfilePoint CreateOffsetPoint(Autodesk.Revit.DB.XYZ point)
    {
        // The new point is raised by the elevation offset, and the unraised pick is stored. For
        // example, a pick at (5,5,0) with offset 2 gives a point at (5,5,2) and stores (5,5,0).
        Autodesk.Revit.DB.XYZ raised = point + Autodesk.Revit.DB.XYZ.BasisZ * ServiceContainer.GetSettings().GetElevationOffset();
        IProfilePoint created = CreatePoint(raised);
        originalPositions.Add(created, point);
        return created;
    }
    private IProfilePoint CreatePoint(Autodesk.Revit.DB.XYZ point)
    {
        IProfilePoint created = pointFactory.CreatePoint(document, point, true);
        createdPoints.Add(created);
        return created;
    }
    private IProfilePoint FindCreatedPoint(Autodesk.Revit.DB.XYZ point)
    {
        // Compares against current positions of created points, which include any raise, within
        // 1E-05.
        return createdPoints.FirstOrDefault(candidate => candidate.GetPosition().DistanceTo(point) < 1E-05);
    }
    private IProfilePoint RecreatePoint(IProfilePoint point)
    {
        // Goes straight to the factory, so the new point is not tracked in createdPoints.
        return pointFactory.CreatePoint(document, point.GetPosition(), true);
    }
    private bool IsExistingElement(Autodesk.Revit.DB.ElementId id)
    {
        return IsExistingElement(document, id);
    }
}
