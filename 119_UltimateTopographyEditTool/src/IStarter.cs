/// <summary>
/// Launches for an application and stops.
/// </summary>
internal interface IStarter
{
    void Launch(Autodesk.Revit.UI.UIApplication uiApplication);
    void Stop();
}
