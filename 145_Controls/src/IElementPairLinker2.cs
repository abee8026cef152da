using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IElementPairLinker2
{
    /// <summary>
    /// Links the two elements passed in.
    /// </summary>
    void LinkPair(Element p0, Element p1);
}
