using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IElementStyler
{
    /// <summary>
    /// Takes the element and the line element as separate arguments.
    /// </summary>
    void StyleElement(Element p0, TopoLineElement p1);
}
