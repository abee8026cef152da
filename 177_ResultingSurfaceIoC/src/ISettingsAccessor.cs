using Autodesk.Revit.UI;

internal interface ISettingsAccessor
{
    /// <summary>
    /// Returns the current SelectionResult for the application.
    /// </summary>
    SelectionResult GetProvider(UIApplication uiApplication);
}
