using Autodesk.Revit.DB;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal interface IProviderStore
{
    /// <summary>
    /// Stores a selection result in the document; LoadProvider reads it back.
    /// </summary>
    void SaveProvider(Document document, SelectionResult selectionResult);

    SelectionResult LoadProvider(Document document);
}
