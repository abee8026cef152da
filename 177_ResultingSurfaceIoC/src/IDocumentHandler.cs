using Autodesk.Revit.UI;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Handles a UI document or runs without one.
/// </summary>
internal interface IDocumentHandler
{
    void Handle(UIDocument document);

    void Handle();
}
