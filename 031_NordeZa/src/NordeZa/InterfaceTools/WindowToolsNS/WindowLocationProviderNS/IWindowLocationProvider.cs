/*
 * Declares a contract that links a WPF Window to the running Revit application and returns a
 * System.Drawing point worked out from that application.
 */
using System.Windows;
using Autodesk.Revit.UI;
using Drawing = System.Drawing;

namespace NordeZa.InterfaceTools.WindowToolsNS.WindowLocationProviderNS;

public interface IWindowLocationProvider {
    void SetRevitAsFather(Window view, UIApplication uiapp);
    Drawing.Point GetLocationPoint(UIApplication uiapp);
}
