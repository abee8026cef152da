namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Builds a solid for a document; Reset clears its state.
/// </summary>
internal interface ISolidBuilder
{
    void Reset();
    ContextInfo BuildSolid(Autodesk.Revit.DB.Document document);
}
