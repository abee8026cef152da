using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using ExportLandXmlIoC.Entities.MultilangManagerNS;
namespace ExportLandXmlIoC; // the export's own classes: other parts hold global classes of the same names

partial class SurfaceReference
{
    /// <summary>
    /// A single pick: the face is the one the picked point lies on.
    /// </summary>
    public SurfaceReference(Document document, Reference reference) : this(document, reference, null)
    {
    }

    public SurfaceReference(Document document, Reference reference, FloorFace floorFace) : this(document, reference, (FloorFace?)floorFace)
    {
    }

    private SurfaceReference(Document document, Reference reference, FloorFace? floorFace)
    {
        m_localizer = DependencyContainer.Resolve<Localizer>();
        m_Reference = reference;
        Element element = document.GetElement(reference);
        mf__SurfaceCreateMode = mf__GetSurfaceCreateMode(element);
        m_floorFace = PrepareLinkedFloorFace(mf__GetLinkedElement(document), floorFace ?? mf__GetFloorFace(document));
        m_name = mf__GetInfo(element);
    }

    /// <summary>
    /// A topography is named by its kind and id.
    /// </summary>
    private string mf__GetTopographyInfo(TopographySurface topography)
    {
        return m_localizer.Translate2(MultiLangKey.NameTopographySurface) + " " + topography.Id;
    }

    /// <summary>
    /// A slab is named by the face taken from it, its name and id.
    /// </summary>
    private string mf__GetHostObjectInfo(HostObject host)
    {
        var face = GetFloorFace().Equals(FloorFace.Top) ? MultiLangKey.TopText : MultiLangKey.BottomText;
        return m_localizer.Translate2(face) + " " + host.Name + " " + host.Id;
    }
}
