/*
 * Keeps one CacheEntry per reference for the current document and forwards point registration to
 * it. RegisterReference(Document) must run first, because it sets the document and creates the
 * empty list that every other method scans. GetElements creates an entry on first use, whereas the
 * other reference overloads only act on an existing entry and do nothing when none matches.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class ReferenceCache : IReferenceRegistry
{
    private IList<CacheEntry> viewFloorAddLines;
    private Document document;

    public ReferenceCache()
    {
    }

    public void RegisterReference(Document document)
    {
        this.document = document;
        // Calling this again discards every cached entry.
        viewFloorAddLines = new List<CacheEntry>();
    }

    public void RegisterReference(Reference reference)
    {
        CacheEntry line = GetLine(reference);
        if (line == null) return;
        line.AddPointToLine();
    }

    public void UnregisterReference(Reference reference)
    {
        CacheEntry line = GetLine(reference);
        if (line == null) return;
        line.RemovePointFromLine();
    }

    public IList<CadLayerItem> GetElements(Reference reference)
    {
        return GetViewFloor(reference).GetPoints();
    }

    public void RegisterReference(Reference reference, IList<ElementId> divisionPoints)
    {
        CacheEntry line = GetLine(reference);
        if (line == null) return;
        line.GetConvertedPoints(divisionPoints);
    }

    private CacheEntry GetViewFloor(Reference reference)
    {
        return GetLine(reference)??
               CreateViewFloor(reference);
    }

    private CacheEntry CreateViewFloor(Reference reference)
    {
        CacheEntry line = new CacheEntry(document, reference);
        viewFloorAddLines.Add(line);
        return line;
    }

    private CacheEntry GetLine(Reference reference)
    {
        // Linear scan; the first entry whose IsLine accepts the reference wins.
        return viewFloorAddLines.FirstOrDefault(item => item.IsLine(reference));
    }

    private sealed partial class CacheEntry
    {
        private readonly Reference reference;
        private IList<CadLayerItem> points;

        public CacheEntry(Document document, Reference reference)
        {
            this.reference = reference;
            // Points are loaded from the document once, when the entry is created.
            points = GetPoints(document);
        }
    }
}
