namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Shutdown callback for the application.
/// </summary>
internal interface IShutdown
{
    void Shutdown(Autodesk.Revit.UI.UIApplication uiApplication);
}
