using Autodesk.Revit.DB;

internal interface IElementStateStore
{
    /// <summary>
    /// Saves a snapshot of element state into the document.
    /// </summary>
    void SaveState(Document doc, StateSnapshot snapshot);

    /// <summary>
    /// Reads back the snapshot that SaveState stored in the document.
    /// </summary>
    StateSnapshot LoadState(Document doc);
}
