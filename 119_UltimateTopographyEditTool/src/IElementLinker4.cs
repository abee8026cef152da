/// <summary>
/// Links by default, or links an element id to a name holder.
/// </summary>
internal interface IElementLinker4
{
    void Link();
    void LinkTo(Autodesk.Revit.DB.ElementId elementId, NameHolder nameHolder);
}
