using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Links two elements.
/// </summary>
internal interface IElementRelationLinker
{
    void LinkElements(Element first, Element second);
}
