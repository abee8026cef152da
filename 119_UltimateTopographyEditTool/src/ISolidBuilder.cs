/// <summary>
/// Builds a solid for a document; Reset clears its state.
/// </summary>
internal interface ISolidBuilder
{
    void Reset();
    ContextInfo BuildSolid(Autodesk.Revit.DB.Document document);
}
