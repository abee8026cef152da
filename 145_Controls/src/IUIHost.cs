using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IUIHost
{
    /// <summary>
    /// One overload takes the application.
    /// </summary>
    void Show(UIApplication p0);
    void Show();
}
