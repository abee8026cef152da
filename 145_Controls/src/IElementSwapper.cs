using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IElementSwapper
{
    /// <summary>
    /// Takes the two elements.
    /// </summary>
    void SwapElements(Element p0, Element p1);
}
