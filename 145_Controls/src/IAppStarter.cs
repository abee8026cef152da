using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IAppStarter
{
    /// <summary>
    /// Runs from the application handle passed in.
    /// </summary>
    void StartApp(UIApplication p0);
}
