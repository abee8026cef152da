namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Runs a handler for an application.
/// </summary>
internal interface IHandlerRunner
{
    void RunHandler(Autodesk.Revit.UI.UIApplication uiApplication);
}
