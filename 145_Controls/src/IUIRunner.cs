using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IUIRunner
{
    /// <summary>
    /// Runs from the application handle.
    /// </summary>
    void RunUI(UIApplication p0);
}
