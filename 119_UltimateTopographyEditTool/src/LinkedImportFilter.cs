/*
 * Limits a pick to import instances, placed either directly in the document or inside a Revit
 * link. AllowElement lets any link or import be hovered, and AllowReference then narrows link
 * references to those whose linked element is an import.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class LinkedImportFilter : ISelectionFilter
{
    private readonly Document _sourceDocument;

    public LinkedImportFilter(Document sourceDocument)
    {
        _sourceDocument = sourceDocument;
    }

    public bool AllowElement(Element elem)
    {
        return elem is RevitLinkInstance || elem is ImportInstance;
    }

    public bool AllowReference(Reference reference, XYZ point)
    {
        var element = _sourceDocument.GetElement(reference);
        if(element is ImportInstance)
            return true;
        if(element is RevitLinkInstance instance)
            return IsLinkedImport(instance, reference);
        return false;
    }

    /// <summary>
    /// The referenced element is looked up through LinkedElementId in the link's own document,
    /// since the host document does not hold it.
    /// </summary>
    private bool IsLinkedImport(RevitLinkInstance instance, Reference reference)
    {
        var linkDoc = instance.GetLinkDocument();
        var linkElement = linkDoc.GetElement(reference.LinkedElementId);
        return linkElement is ImportInstance;
    }
}
