/// <summary>
/// Checks element ids in a document; Reset clears the checker's state.
/// </summary>
internal interface IElementChecker
{
    void Reset();
    bool Check(Autodesk.Revit.DB.Document document, System.Collections.Generic.IList<Autodesk.Revit.DB.ElementId> elementIds);
}
