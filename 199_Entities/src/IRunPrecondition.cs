using Autodesk.Revit.UI;

internal interface IRunPrecondition
{
    /// <summary>
    /// Returns false when the command must not run for the current application state.
    /// </summary>
    bool CanRun(UIApplication uiApp);
}
