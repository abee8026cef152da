/// <summary>
/// Runs against an application.
/// </summary>
internal interface IRunnable
{
    void Run(Autodesk.Revit.UI.UIApplication uiApplication);
}
