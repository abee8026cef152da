/*
 * Keeps one PickItem for each distinct picked surface of the current document. GetOrCreate wraps a
 * reference, with or without a chosen floor face, in a SurfaceReference. It returns the stored
 * item when an equal key exists; otherwise it asks the factory for a new item and stores it.
 * Initialize must run before any lookup, because it sets the document and creates the dictionary,
 * and calling it again drops every cached item.
 */
namespace ExportLandXmlIoC; // the export's own classes: other parts hold global classes of the same names
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

class ReferenceCache : ElementSource
{
    private readonly PickItemFactory m_factory;
    private Dictionary<SurfaceReference, PickItem> m_items;
    private Document m_document;

    public ReferenceCache(PickItemFactory factory)
    {
        m_factory = factory;
    }

    public PickItem GetOrCreate(Reference reference)
    {
        var surfaceReference = new SurfaceReference(m_document, reference);
        return Find(surfaceReference) ?? Add(surfaceReference);
    }

    public PickItem GetOrCreateWithFace(Reference reference, FloorFace floorFace)
    {
        var surfaceReference = new SurfaceReference(m_document, reference, floorFace);
        return Find(surfaceReference) ?? Add(surfaceReference);
    }

    public void Initialize(Document document)
    {
        m_document = document;
        m_items = new Dictionary<SurfaceReference, PickItem>();
    }

    public IList<PickItem> GetAll()
    {
        // Items stored as null stay in the dictionary but are left out of this list.
        return m_items.Select(pair => pair.Value).Where(item => item != null).ToList();
    }

    private PickItem Add(SurfaceReference surfaceReference)
    {
        var item = m_factory.Create(m_document, surfaceReference);
        m_items.Add(surfaceReference, item);
        return item;
    }

    private PickItem Find(SurfaceReference surfaceReference)
    {
        // This scans every entry using SurfaceReference.Equals, so the cost grows with the cache
        // size. When nothing matches, the default pair's null Value sends GetOrCreate to Add.
        return m_items.FirstOrDefault(pair => pair.Key.Equals(surfaceReference)).Value;
    }
}
