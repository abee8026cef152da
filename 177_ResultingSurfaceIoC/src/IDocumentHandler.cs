using Autodesk.Revit.UI;

/// <summary>
/// Handles a UI document or runs without one.
/// </summary>
internal interface IDocumentHandler
{
    void Handle(UIDocument document);

    void Handle();
}
