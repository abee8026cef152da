/*
 * Selects the edit commands that lie inside a drawn region. Candidates come from a
 * bounding-rectangle query over segments and crease lines. Non-crease items are kept only if every
 * point's element is visible in the active view and carries the marker schema. Finally, each item
 * must have all its points inside the region polygon by an even-odd ray test. BuildJunctions
 * stores the document first because the visibility step reads it.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using RTree;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ElementsInRegionFilter : IJunctionBuilder
{
    private readonly ISegmentManager _segmentManager;
    private readonly ISpatialIndexer _spatialIndexer;
    private readonly IMarkable _markable;
    private readonly ICurveIndex _curveIndex;
    private UIDocument _uiDocument;
    private Document _document;

    public ElementsInRegionFilter(ISegmentManager segmentManager, ISpatialIndexer spatialIndexer, IMarkable markable, ICurveIndex curveIndex)
    {
        _segmentManager = segmentManager;
        _spatialIndexer = spatialIndexer;
        _markable = markable;
        _curveIndex = curveIndex;
    }

    public IList<IEditCommand> BuildJunctions(UIDocument uiDocument, IList<XYZ> region)
    {
        SetDocument(uiDocument);
        IList<IEditCommand> candidates = GetCandidates(region);
        IList<IEditCommand> visibleItems = FilterVisible(candidates);
        return FilterInRegion(visibleItems, region);
    }

    private void SetDocument(UIDocument uiDocument)
    {
        _uiDocument = uiDocument;
        _document = uiDocument.Document;
    }

    private IList<IEditCommand> FilterVisible(IList<IEditCommand> items)
    {
        List<IEditCommand> creaseLines = items.Where(item => item is CreaseLine).ToList();
        ExtensibleStorageFilter storageFilter = new ExtensibleStorageFilter(_markable.Guid);
        View activeView = _uiDocument.ActiveGraphicalView;
        // Ids of elements in the active view that carry the schema with _markable.Guid and are not
        // hidden, or of all such elements when the view reveals hidden elements.
        HashSet<ElementId> visibleIds = new FilteredElementCollector(_document, activeView.Id)
            .WhereElementIsNotElementType()
            .Where(element => storageFilter.PassesFilter(element))
            .Where(element => IsVisible(activeView, element))
            .Select(element => element.Id)
            .ToHashSet();
        // Crease lines skip the HasAllPoints filter and are appended once to the result.
        return items.Where(item => !(item is CreaseLine) && HasAllPoints(item, visibleIds)).ToList().Concat(creaseLines).ToList();
    }

    private bool HasAllPoints(IEditCommand item, HashSet<ElementId> elementIds)
    {
        return item.GetPoints().All(point => elementIds.Contains(point.ElementId));
    }

    private bool IsVisible(View view, Element element)
    {
        if (view.IsInTemporaryViewMode(TemporaryViewMode.RevealHiddenElements))
        {
            return true;
        }
        return !element.IsHidden(view);
    }

    private IList<IEditCommand> FilterInRegion(IList<IEditCommand> items, IList<XYZ> region)
    {
        IList<Segment2D> segments = BuildSegments(region);
        RTree<Segment2D> segmentTree = BuildSegmentTree(segments);
        return items.Where(item => IsInside(item, segmentTree)).ToList();
    }

    private bool IsInside(IEditCommand item, RTree<Segment2D> segments)
    {
        return item.GetPoints().All(point => IsInside(point, segments));
    }

    /// <summary>
    /// Even-odd ray cast: a ray runs from the point in +X to just past the polygon's largest X, and
    /// an odd number of edge crossings means inside. Example for the square 0..10: from (5,5) the
    /// ray to 11 crosses only the right edge, 1, so inside; from (-1,5) it crosses both vertical
    /// edges, 2, so outside.
    /// </summary>
    private bool IsInside(IProfilePoint point, RTree<Segment2D> segments)
    {
        UV origin = new UV(point.GetPosition().X, point.GetPosition().Y);
        float rayEnd = segments.getBounds().get(0).Value.max + 1f;
        Segment2D ray = new Segment2D(origin, new UV(rayEnd, origin.V));
        RTree.Rectangle rayBounds = _spatialIndexer.CreateBounds(ray);
        // The tree query only narrows which edges get the exact intersection test.
        return segments.Intersects(rayBounds).ToList().Count(segment => segment.Intersects(ray)) % 2 == 1;
    }

    /// <summary>
    /// Z is dropped and the polygon is closed, so n vertices give n edges, the last running back to
    /// the first.
    /// </summary>
    private IList<Segment2D> BuildSegments(IList<XYZ> region)
    {
        List<Segment2D> segments = new List<Segment2D>();
        List<UV> points = region.Select(point => new UV(point.X, point.Y)).ToList();
        for (int index = 0; index < points.Count; index++)
        {
            UV start = points[index];
            int nextIndex = index == points.Count - 1 ? 0 : index + 1;
            UV end = points[nextIndex];
            segments.Add(new Segment2D(start, end));
        }
        return segments;
    }

    /// <summary>
    /// The region's bounding rectangle gives a coarse candidate set; exact containment is checked
    /// later in FilterInRegion.
    /// </summary>
    private IList<IEditCommand> GetCandidates(IList<XYZ> region)
    {
        RTree.Rectangle bounds = _spatialIndexer.CreateBounds(region);
        IList<CreaseLine> creaseLines = _curveIndex.RemoveInBounds(bounds);
        return _segmentManager.SegmentsInBounds(bounds).Cast<IEditCommand>().Concat(creaseLines).ToList();
    }

    private RTree<Segment2D> BuildSegmentTree(IList<Segment2D> segments)
    {
        RTree<Segment2D> tree = new RTree<Segment2D>();
        foreach (Segment2D segment in segments)
        {
            tree.Add(_spatialIndexer.CreateBounds(segment), segment);
        }
        return tree;
    }
}
