using System.Collections.Generic;
using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Adds or removes highlights for panel states in the UI application.
/// </summary>
internal interface IHighlightManager
{
    void AddHighlights(UIApplication uiapp, IList<IPanelState> states);

    void RemoveHighlights(UIApplication uiapp, IList<IPanelState> states);
}
