using Autodesk.Revit.UI;

internal interface IContextProvider
{
    /// <summary>
    /// Builds the schedule context from the current application state.
    /// </summary>
    ScheduleContext CreateContext(UIApplication uiApp);
}
