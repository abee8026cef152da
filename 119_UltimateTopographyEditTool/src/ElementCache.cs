/*
 * Caches, for each element id, the tolerance sets a point-range provider returns for the current
 * document. LoadIds binds the document and starts an empty cache. GetIds then returns the stored
 * list, or collects one and stores it.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ElementCache : IIdStore
{
    /// <summary>
    /// Stays null until LoadIds runs. Until then GetCached returns a new empty list, so GetIds
    /// returns empty results and stores nothing.
    /// </summary>
    private Dictionary<ElementId, IList<ToleranceSet>> _cache;
    private Document _document;

    public void LoadIds(Document document)
    {
        _document = document;
        _cache = new Dictionary<ElementId, IList<ToleranceSet>>();
    }

    public IList<ToleranceSet> GetIds(ElementId elementId)
    {
        return GetCached(elementId) ?? AddToCache(elementId);
    }

    private IList<ToleranceSet> AddToCache(ElementId elementId)
    {
        var ranges = CollectRanges(elementId);
        _cache.Add(elementId, ranges);
        return ranges;
    }

    private IList<ToleranceSet> CollectRanges(ElementId elementId)
    {
        // Every collection passes the same fixed bounds, -10000 and 10000, whatever the element.
        return GetProvider(elementId).GetPointRange(_document, elementId, -10000, 10000);
    }

    private IPointRangeProvider GetProvider(ElementId elementId)
    {
        // The invalid id selects ContourLevelCollector. Every other id selects
        // ContourRangeProvider.
        if (elementId.Equals(ElementId.InvalidElementId))
        {
            return new ContourLevelCollector();
        }

        return new ContourRangeProvider();
    }

    private IList<ToleranceSet> GetCached(ElementId elementId)
    {
        if (_cache == null)
        {
            return new List<ToleranceSet>();
        }

        IList<ToleranceSet> ranges;
        if (!_cache.TryGetValue(elementId, out ranges))
        {
            // This null is what makes GetIds collect. Collection only follows a miss, so Add in
            // AddToCache never meets a duplicate key.
            return null;
        }

        return ranges;
    }
}
