using Autodesk.Revit.UI;

/// <summary>
/// Works on one UI document.
/// </summary>
internal interface IDocumentHandler2
{
    void HandleDocument(UIDocument uidoc);
}
