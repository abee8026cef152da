using Autodesk.Revit.UI;
using System.Windows.Controls;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Replaces one panel with another in the host window.
/// </summary>
internal interface IPanelSwitcher
{
    /// <summary>
    /// The current panel is removed and then the next panel is shown.
    /// </summary>
    void SwitchPanel(UIApplication uiApplication, UserControl currentPanel, UserControl nextPanel);
}
