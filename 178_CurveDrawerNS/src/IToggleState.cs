using Drawing = System.Drawing;
using System.Windows.Forms;
using System.Linq;
using System.Drawing;
using System;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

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
