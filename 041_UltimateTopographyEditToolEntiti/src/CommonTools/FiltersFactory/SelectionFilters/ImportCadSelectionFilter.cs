/*
 * Lets the user pick CAD imports, whether they are placed directly or sit inside a Revit link.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace UltimateTopographyEditTool.Entities.CommonTools.FiltersFactory.SelectionFilters;

internal class ImportCadSelectionFilter : ISelectionFilter
{
    private readonly Document _document;

    public ImportCadSelectionFilter(Document document) => _document = document;

    /// <summary>
    /// Both kinds pass at element level, and the reference check then narrows a link to imports
    /// inside it.
    /// </summary>
    public bool AllowElement(Element elem) => elem is RevitLinkInstance or ImportInstance;

    public bool AllowReference(Reference reference, XYZ position)
    {
        var element = _document.GetElement(reference);
        if(element is ImportInstance)
        {
            return true;
        }

        if(element is RevitLinkInstance revitLinkInstance)
        {
            return CheckRevitLinkInstance(revitLinkInstance, reference);
        }

        return false;
    }

    /// <summary>
    /// The reference's LinkedElementId is resolved in the link's own document, not in the host
    /// document.
    /// </summary>
    private bool CheckRevitLinkInstance(RevitLinkInstance revitLinkInstance, Reference reference) =>
        revitLinkInstance.GetLinkDocument().GetElement(reference.LinkedElementId) is ImportInstance;
}
