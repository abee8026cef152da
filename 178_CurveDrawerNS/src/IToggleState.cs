using Autodesk.Revit.UI;

/// <summary>
/// Enables or disables user interface items and refreshes them.
/// </summary>
internal interface IToggleState
{
    void SetEnabled(UIApplication uiApplication, bool isEnabled);
    void SetEnabled();
    void Refresh();
    /// <summary>
    /// Sets the state only; call Refresh to update the display.
    /// </summary>
    void SetEnabled(bool isEnabled);
}
