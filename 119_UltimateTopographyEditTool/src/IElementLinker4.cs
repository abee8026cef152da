namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Links by default, or links an element id to a name holder.
/// </summary>
internal interface IElementLinker4
{
    void Link();
    void LinkTo(Autodesk.Revit.DB.ElementId elementId, NameHolder nameHolder);
}
