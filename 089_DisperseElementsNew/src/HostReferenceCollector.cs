/*
 * Gathers references to the host elements a view shows, both in its own document and in visible
 * Revit links. Local hosts come straight from a view-filtered collector. For each link, the link's
 * host elements are copied into this document as DirectShapes moved by the link transform. The
 * view-filtered collector then tells which copies the view shows, and the whole change is rolled
 * back. The remaining copy ids map back through _sourceElements to the linked elements, which
 * become link references. Initialize runs first on each call and resets the view, document and
 * map.
 */
using View = Autodesk.Revit.DB.View;
using Autodesk.Revit.DB;
using DisperseElementsNew.Common;
using static DisperseElementsNew.Common.Data;
using Control = DisperseElementsNew.Strings.Control;
using System.Collections.Generic;
using System.Linq;

internal sealed class HostReferenceCollector : HostElementCollector
{
    private View _view;
    private Document _document;
    /// <summary>
    /// Maps each temporary DirectShape id to the linked element it was copied from; it is shared by
    /// all links within one call.
    /// </summary>
    private Dictionary<ElementId, Element> _sourceElements;
    public IList<Reference> GetHostReferences(View view)
    {
        Initialize(view);
        var part_1 = CollectLocalReferences();
        var part_2 = CollectLinkedReferences();
        var result = part_1.ToList().Concat(part_2).ToList();
        return result;
    }
    private void Initialize(View view)
    {
        _view = view;
        _document = view.Document;
        _sourceElements = new Dictionary<ElementId, Element>();
    }
    private IList<Reference> CollectLocalReferences() =>
        (from e in new FilteredElementCollector(_document, _view.Id)
            .WhereElementIsNotElementType()
         where HostElementFilter.PassesFilter(e)
         select new Reference(e)).ToList();
    private IList<Reference> CollectLinkedReferences()
    {
        var items = GetVisibleLinks();
        var references =
            (from i in items
             from r in CollectLinkReferences(i)
             select r).ToList();
        return references;
    }
    private IEnumerable<Reference> CollectLinkReferences(RevitLinkInstance item)
    {
        // The group wraps the committed copy transaction, so RollBack removes every copy and
        // leaves the model unchanged; ids is already a materialized list, so it is still usable
        // after the rollback.
        using (var g = new TransactionGroup(_document))
        {
            g.Start(Control.string_33);
            var document = item.GetLinkDocument();
            var transform = item.GetTotalTransform();
            var elements = CollectHostElements(document);
            var hashSet = CreateTransformedCopies(elements, transform);
            var ids = FilterVisibleIds(hashSet);
            g.RollBack();
            return _sourceElements
                .Where(p => ids.Contains(p.Key))
                .Select(m => m.Value)
                .Select(m => new Reference(m))
                .Select(m => m.CreateLinkReference(item))
                .ToList();
        }
    }
    private IList<ElementId> FilterVisibleIds(HashSet<ElementId> ids)
    {
        var result =
            (from e in new FilteredElementCollector(_document, _view.Id).WhereElementIsNotElementType()
             select e.Id)
             .Where(ids.Contains)
             .ToList();
        return result;
    }
    private HashSet<ElementId> CreateTransformedCopies(IList<Element> elements, Transform transform)
    {
        var ids = new List<ElementId>();
        using (Transaction transaction = new Transaction(_document))
        {
            // The copies are committed inside the group so that the view-filtered collector in
            // FilterVisibleIds can find them.
            transaction.Start(Control.string_46);
            foreach (var element in elements)
            {
                var newElement = CreateTransformedCopy(element, transform);
                // Elements without geometry, or whose DirectShape was not created, are skipped and
                // never mapped.
                if (newElement == null)
                {
                    continue;
                }
                // Ids of copies rolled back for an earlier link can be reused, so an existing
                // entry is replaced.
                _sourceElements[newElement.Id] = element;
                ids.Add(newElement.Id);
            }
            transaction.Commit();
        }
        var hashSet = ids.ToHashSet();
        return hashSet;
    }
    private Element CreateTransformedCopy(Element element, Transform transform)
    {
        Element result;
        var geomElement = element.get_Geometry(new Options());
        if (geomElement == null)
        {
            result = null;
        }
        else
        {
            var transformedGeomElement = geomElement.GetTransformed(transform);
            result = GeomUtils.CreateDirectShape(transformedGeomElement.ToList(), _document, element.Category);
        }
        return result;
    }
    private IList<Element> CollectHostElements(Document document)
    {
        // Scans the whole link document rather than a view, using the same host filter as the
        // local elements.
        var elements = (from e in new FilteredElementCollector(document).WhereElementIsNotElementType()
               select e)
                .Where(HostElementFilter.PassesFilter)
                .ToList();
        return elements;
    }
    private IList<RevitLinkInstance> GetVisibleLinks()
    {
        var links =
            (from e in (new FilteredElementCollector(_document, _view.Id).OfClass(typeof(RevitLinkInstance)).Cast<RevitLinkInstance>())
             where IsLinkVisible(e)
             select e)
            .ToList();
        return links;
    }
    private bool IsLinkVisible(RevitLinkInstance item)
    {
        bool result;
        // In reveal-hidden-elements mode every link counts as visible, hidden or not.
        if (_view.IsInTemporaryViewMode(TemporaryViewMode.RevealHiddenElements))
        {
            result = true;
        }
        else
        {
            result = item.IsHidden(_view) == false;
        }
        return result;
    }
}
