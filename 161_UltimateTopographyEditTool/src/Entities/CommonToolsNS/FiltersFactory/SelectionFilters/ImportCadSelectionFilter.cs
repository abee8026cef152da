using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory.SelectionFilters;

/// <summary>
/// Picks imported CAD instances, including those inside linked Revit models. The element stage lets
/// both import and link instances through. The reference stage then accepts an import instance
/// directly, and accepts a link instance only when the referenced element inside the linked
/// document is itself an ImportInstance.
/// </summary>
internal class ImportCadSelectionFilter : ISelectionFilter
{
    private readonly Document _document;

    public ImportCadSelectionFilter(Document document)
    {
        _document = document;
    }

    public bool AllowElement(Element elem)
    {
        // Link instances pass here so that AllowReference can look inside the linked model.
        if (elem is RevitLinkInstance)
        {
            return true;
        }

        return elem is ImportInstance;
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        var elem = _document.GetElement(reference);
        if (elem is ImportInstance)
        {
            return true;
        }

        if (elem is RevitLinkInstance revitLinkInstance)
        {
            return CheckRevitLinkInstance(revitLinkInstance, reference);
        }

        return false;
    }

    private bool CheckRevitLinkInstance(RevitLinkInstance revitLinkInstance, Reference reference)
    {
        // The lookup uses LinkedElementId in the link's own document, because that id has no
        // meaning in the host document.
        return revitLinkInstance.GetLinkDocument().GetElement(reference.LinkedElementId) is
            ImportInstance;
    }
}
