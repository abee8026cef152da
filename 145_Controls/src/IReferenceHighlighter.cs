using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

/// <summary>
/// HighlightAction picks between replacing, inverting, adding to or clearing the current highlight.
/// </summary>
internal interface IReferenceHighlighter
{
    void HighlightReferences(IList<Reference> references, HighlightAction action);

    void HighlightReference(UIDocument uidoc, Reference reference);

    void ClearHighlights();

    void RefreshHighlights();
}
