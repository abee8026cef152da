using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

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
