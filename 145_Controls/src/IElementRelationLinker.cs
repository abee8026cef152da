using Autodesk.Revit.DB;

/// <summary>
/// Links two elements.
/// </summary>
internal interface IElementRelationLinker
{
    void LinkElements(Element first, Element second);
}
