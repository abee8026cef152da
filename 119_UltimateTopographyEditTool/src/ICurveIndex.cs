namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Crease-line index; the GetItems overloads differ in whether they return commands.
/// </summary>
internal interface ICurveIndex
{
    void IndexDocument(Autodesk.Revit.DB.Document document);
    void GetItems(System.Collections.Generic.IList<CreaseLine> creaseLines);
    void ResetIndex();
    void Clear();
    IEditCommand GetItem(Autodesk.Revit.DB.Reference reference);
    System.Collections.Generic.IList<IEditCommand> GetItems(System.Collections.Generic.IList<Autodesk.Revit.DB.Line> lines);
    System.Collections.Generic.IList<CreaseLine> QueryBounds(RTree.Rectangle bounds);
    /// <summary>
    /// Unlike QueryBounds, this removes the matches from the index as well as returning them.
    /// </summary>
    System.Collections.Generic.IList<CreaseLine> RemoveInBounds(RTree.Rectangle bounds);
    void GetItems(System.Collections.Generic.IList<Autodesk.Revit.DB.Curve> curves);
}
