using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IUIStarter
{
    /// <summary>
    /// Starts from the application handle.
    /// </summary>
    void Start(UIApplication p0);
}
