namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Checks element ids in a document; Reset clears the checker's state.
/// </summary>
internal interface IElementChecker
{
    void Reset();
    bool Check(Autodesk.Revit.DB.Document document, System.Collections.Generic.IList<Autodesk.Revit.DB.ElementId> elementIds);
}
