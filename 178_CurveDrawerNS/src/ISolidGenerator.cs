using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Builds solids around a curve.
/// </summary>
internal interface ISolidGenerator
{
    /// <summary>
    /// Size sets the thickness of the solids.
    /// </summary>
    IList<Solid> GenerateSolids(UIApplication uiApplication, Curve curve, double size);
}
