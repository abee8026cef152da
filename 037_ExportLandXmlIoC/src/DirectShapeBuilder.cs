/*
 * Holds the geometry of one picked surface's element and turns it into a DirectShape on demand.
 * The geometry is read once from the active view and moved by the link transform when the
 * reference points into a linked model. Create reuses a still-valid shape or asks the factory for
 * a new one, then registers both the id and the element and marks the builder created.
 * DeleteDirectShape removes the shape only when it still exists. An invalid m_dsElementId is how
 * the builder records that it has no shape.
 */
using ExportLandXmlIoC.Common.MiscClasses;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

class DirectShapeBuilder : PickItem
{
    private readonly IList<GeometryObject> m_geometryObjects;
    private ElementId m_dsElementId;
    private readonly Document m_document;
    private readonly SurfaceReference m_locator;
    private bool mf__IsCreated;

    public DirectShapeBuilder(Document document, SurfaceReference locator)
    {
        m_document = document;
        m_locator = locator;
        var element = mf__GetElement();
        var transform = mf__GetTransform();
        // The geometry is captured here, so later edits to the source element do not change the
        // shape that Create builds.
        m_geometryObjects = element.get_Geometry(new Options() { View = m_document.ActiveView }).GetTransformed(transform).ToList();
        m_dsElementId = ElementId.InvalidElementId;
    }
    public SurfaceReference GetSv()
    {
        return m_locator;
    }

    private Transform mf__GetTransform()
    {
        // A reference into a link resolves to the RevitLinkInstance in the host document, whose
        // total transform moves linked geometry into host coordinates; other elements use the
        // identity transform.
        var element = m_document.GetElement(GetSv().GetReference()) as RevitLinkInstance;
        if (element == null)
        {
            return Transform.Identity;
        }
        return element.GetTotalTransform();
    }
    private Element mf__GetElement()
    {
        var element = m_document.GetElement(GetSv().GetReference());

        var linkInstance = element as RevitLinkInstance;
        if (linkInstance == null)
        {
            return element;
        }

        // The linked element is looked up in the link's own document by LinkedElementId.
        return linkInstance.GetLinkDocument().GetElement(GetSv().GetReference().LinkedElementId);
    }
    public void Create()
    {
        m_dsElementId = mf__GetDirectShapeId();
        // The factory returns InvalidElementId when creation throws, so Create stops without
        // registering and the created flag keeps its previous value.
        if (m_dsElementId.Equals(ElementId.InvalidElementId))
            return;

        ServiceContainer.GetDirectShapeRegistry().Add(m_dsElementId);

        ServiceContainer.GetDirectShapeRegistry().Add(m_document.GetElement(m_dsElementId) as DirectShape);

        mf__SetIsCreated(true);
    }
    public void DeleteDirectShape()
    {
        if (!mf__ExistDirectShape())
            return;

        // m_dsElementId is kept after deletion, but mf__ExistDirectShape then finds no valid
        // element, so the next Create builds a new shape.
        m_document.Delete(m_dsElementId);

        mf__SetIsCreated(false);
    }

    public bool IsRemovable()
    {
        return true;
    }
    private ElementId mf__GetDirectShapeId()
    {
        return mf__ExistDirectShape() ? m_dsElementId : ServiceContainer.GetDirectShapeFactory().CreateDirectShape(m_document, m_geometryObjects);
    }
    private bool mf__ExistDirectShape()
    {
        // A deleted or undone shape resolves to null or an invalid object, and either case counts
        // as absent.
        return m_dsElementId.Equals(ElementId.InvalidElementId) ? false : m_document.GetElement(m_dsElementId)?.IsValidObject == true;
    }

    public bool GetIsCreated()
    {
        return mf__IsCreated;
    }

    private void mf__SetIsCreated(bool value)
    {
        mf__IsCreated = value;
    }
}
