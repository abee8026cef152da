namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Startup callback for the application.
/// </summary>
internal interface IStartupHook
{
    void OnStartup(Autodesk.Revit.UI.UIApplication uiApplication);
}
