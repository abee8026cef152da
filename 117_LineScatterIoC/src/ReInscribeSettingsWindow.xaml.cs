/*
 * Collects references to the elements in a view that pass an export filter, both from the host
 * document and from visible linked models. Host elements are filtered directly in the view. For
 * each visible link, the matching elements are copied into the host as geometry inside a
 * transaction group. The copies that the view collects are noted, the group is rolled back, and
 * the originals behind those copies are returned as link references. The _linkElements map,
 * rebuilt for each link, ties each temporary host id to its source element.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

internal sealed class ViewReferenceCollector : IViewReferenceSource
{
    private readonly ExportFilterSource _filterSource;
    private readonly IElementBuilder _elementCopier;
    private View _activeView;
    private Document _document;
    private Dictionary<ElementId, Element> _linkElements;

    public ViewReferenceCollector(ExportFilterSource filterSource, IElementBuilder elementCopier)
    {
        _filterSource = filterSource;
        _elementCopier = elementCopier;
    }

    public IList<Reference> GetViewReferences(View activeView)
    {
        // Resets the view, document and map on every call, so one instance can be reused for other
        // views.
        Initialize(activeView);

        var instances = GetInstances();
        var models = GetModels();

        var result = instances.Concat(models).ToList();
        return result;
    }

    private void Initialize(View activeView)
    {
        _activeView = activeView;
        _document = activeView.Document;
        _linkElements = new Dictionary<ElementId, Element>();
    }

    private IList<Reference> GetInstances()
    {
        // The collector is scoped to the view, so only elements the active view shows are kept.
        var result = new FilteredElementCollector(_document, _activeView.Id)
            .WhereElementIsNotElementType()
            .Where(_filterSource.GetElementFilter().PassesFilter)
            .Select(x => new Reference(x))
            .ToList();

        return result;
    }

    private IList<Reference> GetModels()
    {
        var links = GetLinks();
        var result = links
            .SelectMany(x => GetModelElements(x))
            .ToList();

        return result;
    }

    private IEnumerable<Reference> GetModelElements(RevitLinkInstance link)
    {
        using var tg = new TransactionGroup(_document);
        tg.Start("Copy scatters");

        var linkDocument = link.GetLinkDocument();
        if (linkDocument is null)
        {
            return Enumerable.Empty<Reference>();
        }

        // A fresh map for each link keeps ids from one link's copies from mixing with another's.
        _linkElements = new Dictionary<ElementId, Element>();
        var totalTransform = link.GetTotalTransform();

        var hostLinkElements = GetRvtLinkDocumentElements(linkDocument);
        // The copies are committed in their own transaction inside the group, so the view
        // collector below can see them.
        var copiedLinkElementIds = CopyModelElements(hostLinkElements, totalTransform);

        var hostCopiedLinkElements = GetHostCopiedLinkElements(copiedLinkElementIds);

        // Rolling back removes every temporary copy; afterwards only their ids and the source
        // elements in the map are used.
        tg.RollBack();

        // Keeps the source elements whose copy the view collected. For example, if three of five
        // copies are visible, three link references come back.
        var result = _linkElements
            .Where(x => hostCopiedLinkElements.Contains(x.Key))
            .Select(x => x.Value)
            .Select(x => new Reference(x))
            .Select(x => x.CreateLinkReference(link));

        return result;
    }

    private IList<ElementId> GetHostCopiedLinkElements(HashSet<ElementId> copiedLinkElementIds)
    {
        var result = new FilteredElementCollector(_document, _activeView.Id)
            .WhereElementIsNotElementType()
            .Select(x => x.Id)
            .Where(copiedLinkElementIds.Contains)
            .ToList();

        return result;
    }

    private HashSet<ElementId> CopyModelElements(
        IList<Element> linkElements,
        Transform transform)
    {
        var mappings = new List<ElementId>();
        using (var tr = new Transaction(_document))
        {
            tr.Start("Copy element");

            foreach (var linkElement in linkElements)
            {
                var hostModelElement = CopyModelElement(linkElement, transform);
                // When the copier returns null, the element is skipped, so it never reaches the
                // map or the result.
                if (hostModelElement is null)
                {
                    continue;
                }

                _linkElements.Add(hostModelElement.Id, linkElement);

                mappings.Add(hostModelElement.Id);
            }

            tr.Commit();
        }

        var result = mappings
            .ToHashSet();

        return result;
    }

    private Element CopyModelElement(
        Element element,
        Transform transform)
    {
        // Geometry from default Options is moved into host coordinates by the link's total
        // transform, and the copy is then built in the source element's category.
        var geometry = element.get_Geometry(new Options());
        var transformedGeometry = geometry
            .GetTransformed(transform);

        var hostModelElement = _elementCopier.CreateFromGeometryInCategory(
            transformedGeometry.ToList(), _document, element.Category);
        return hostModelElement;
    }


    private IList<Element> GetRvtLinkDocumentElements(Document document)
    {
        var result = new FilteredElementCollector(document)
            .WhereElementIsNotElementType()
            .Where(_filterSource.GetElementFilter().PassesFilter)
            .ToList();

        return result;
    }

    private IList<RevitLinkInstance> GetLinks()
    {
        var result = new FilteredElementCollector(_document, _activeView.Id)
            .OfClass(typeof(RevitLinkInstance))
            .Cast<RevitLinkInstance>()
            .Where(IsVisible)
            .ToList();
        return result;
    }

    private bool IsVisible(RevitLinkInstance x)
    {
        var isHidden = x.IsHidden(_activeView);
        var temporarilySeen = _activeView.IsInTemporaryViewMode(TemporaryViewMode.RevealHiddenElements);
        // A hidden link still counts while the view reveals hidden elements.
        var result = temporarilySeen || !isHidden;
        return result;
    }
}
