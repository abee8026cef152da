using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IUIInitializer
{
    /// <summary>
    /// Initializes from the application handle.
    /// </summary>
    void Initialize(UIApplication p0);
}
