/// <summary>
/// Runs a handler for an application.
/// </summary>
internal interface IHandlerRunner
{
    void RunHandler(Autodesk.Revit.UI.UIApplication uiApplication);
}
