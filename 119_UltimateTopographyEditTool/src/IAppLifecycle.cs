/// <summary>
/// Start, stop and idle lifecycle hooks.
/// </summary>
internal interface IAppLifecycle
{
    void OnStart(Autodesk.Revit.UI.UIApplication uiApplication);
    void OnStop();
    void OnIdle();
}
