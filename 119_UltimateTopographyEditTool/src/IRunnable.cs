namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Runs against an application.
/// </summary>
internal interface IRunnable
{
    void Run(Autodesk.Revit.UI.UIApplication uiApplication);
}
