using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IAppRunner2
{
    /// <summary>
    /// One overload takes the application, one takes none.
    /// </summary>
    void RunApp(UIApplication p0);
    void RunApp();
}
