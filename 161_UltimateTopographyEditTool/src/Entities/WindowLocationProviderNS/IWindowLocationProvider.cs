/*
 * Returns a System.Drawing.Point for the UIApplication and links a WPF Window to Revit through
 * SetRevitAsFather.
 */
using System.Drawing;
using System.Windows;
using Autodesk.Revit.UI;
using Point = System.Drawing.Point;


namespace UltimateTopographyEditTool.Entities.WindowLocationProviderNS
{
    public interface IWindowLocationProvider
    {
        Point GetLocationPoint(UIApplication uiapp);
        void SetRevitAsFather(Window view, UIApplication uiapp);
    }
}
