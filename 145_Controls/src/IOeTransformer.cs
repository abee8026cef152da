using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IOeTransformer
{
    /// <summary>
    /// Takes one wrapper and returns a wrapper.
    /// </summary>
    ITopoElementWrapper TransformElement(ITopoElementWrapper p0);
}
