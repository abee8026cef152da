using System.Threading;
using System.Runtime.InteropServices;
using System.Linq;
using System;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Maps model points to positions in the WPF overlay.
/// </summary>
internal interface IPointMapper
{
    void MapPoint(UIDocument uiDocument);
    /// <summary>
    /// Returns null when the point has no position in the overlay.
    /// </summary>
    System.Windows.Point? MapPoint(XYZ point);

    Autodesk.Revit.DB.Transform GetViewTransform();

    double? GetModelUnitsPerPixel();

    void StopTracking();
}
