namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// MoveCommands is overloaded for elements and for edit commands; MoveBy takes a from point and a
/// to point.
/// </summary>
internal interface IElementMover
{
    void MoveCommands(Autodesk.Revit.DB.Document document, System.Collections.Generic.IList<Autodesk.Revit.DB.Element> elements);
    void MoveBy(Autodesk.Revit.DB.XYZ from, Autodesk.Revit.DB.XYZ to);
    void MoveCommands(Autodesk.Revit.DB.Document document, System.Collections.Generic.IList<IEditCommand> commands);
}
