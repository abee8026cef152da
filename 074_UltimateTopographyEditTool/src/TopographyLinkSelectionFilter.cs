/*
 * Selection filter for picking topography surfaces or face and mesh geometry, including geometry
 * inside linked models. An element is refused in an unsupported active view, when it passes the
 * storage filter for the tool's schema, when it is the current edit session's surface, or when it
 * passes the auxiliary filter. A reference is then judged by what it points at.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class TopographyLinkSelectionFilter : ISelectionFilter
{
    private readonly Document document;
    private readonly ExtensibleStorageFilter storageFilter;
    private ISelectionFilterFactory filterFactory;
    private readonly UIDocument uiDocument;


    public TopographyLinkSelectionFilter(UIDocument uiDoc, ISelectionFilterFactory factory)
    {
        document = uiDoc.Document;
        uiDocument = uiDoc;
        // Elements carrying data of the tool's storage schema match this filter, and AllowElement
        // refuses them.
        storageFilter = new ExtensibleStorageFilter(ServiceLocator.GetStorageSchema().Guid);
        filterFactory = factory;
    }


    public bool AllowElement(Element element)
    {
        if (!IsViewAllowed()) return false;
        // A new auxiliary filter is created from the factory on each call.
        return !storageFilter.PassesFilter(element) && !Equals(ServiceLocator.GetEditSession().GetSurfaceId(), element.Id) &&
            !filterFactory.CreateAuxiliaryFilter().PassesFilter(element);
    }


    private bool IsViewAllowed()
    {
        return filterFactory.IsViewSupported(uiDocument.ActiveGraphicalView);
    }



    public bool AllowReference(Reference reference, XYZ position)
    {
        Element element = document.GetElement(reference);
        switch (element)
        {
            // A topography surface is accepted whichever part of it the reference points to.
            case TopographySurface _:
                return true;
            case RevitLinkInstance link:
                return IsSelectableLinkedGeometry(link, reference);
            default:
                return IsSelectableGeometry(element, reference);
        }
    }


    private bool IsSelectableGeometry(Element element, Reference reference)
    {
        // The element is null when the reference does not resolve, and such references are
        // refused.
        if (element == null) return false;
        if (element is TopographySurface) return true;
        GeometryObject geometryObject = element.GetGeometryObjectFromReference(reference);
        // Only faces and meshes pass, so edges, curves and other geometry are refused.
        return geometryObject is Face || geometryObject is Mesh;
    }


    private bool IsSelectableLinkedGeometry(RevitLinkInstance link, Reference reference)
    {
        // The linked element is found in the link document by its linked id. CreateReferenceInLink
        // turns the host reference into one valid in that document, so the geometry lookup works
        // there.
        Element linkedElement = link.GetLinkDocument().GetElement(reference.LinkedElementId);
        Reference geometricReference = reference.CreateReferenceInLink();
        return IsSelectableGeometry(linkedElement, geometricReference);
    }
}
