using Autodesk.Revit.UI;

/// <summary>
/// Adds or removes highlights for panel states in the UI application.
/// </summary>
internal interface IHighlightManager
{
    void AddHighlights(UIApplication uiapp, IList<IPanelState> states);

    void RemoveHighlights(UIApplication uiapp, IList<IPanelState> states);
}
