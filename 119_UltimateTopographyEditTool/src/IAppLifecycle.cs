namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Start, stop and idle lifecycle hooks.
/// </summary>
internal interface IAppLifecycle
{
    void OnStart(Autodesk.Revit.UI.UIApplication uiApplication);
    void OnStop();
    void OnIdle();
}
