using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IToolInitializer
{
    /// <summary>
    /// Two overloads: with and without the application.
    /// </summary>
    void InitializeTool(UIApplication p0);
    void InitializeTool();
}
