using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Resolves references, curves and points into the form the tools use.
/// </summary>
internal interface ICurveResolver
{
    void Resolve(UIApplication uiApplication);
    /// <summary>
    /// One reference can resolve to several curves.
    /// </summary>
    IList<Curve> Resolve(Reference reference);
    IList<Curve> Resolve(IList<Curve> curves);
    /// <summary>
    /// Snaps or adjusts a point and returns the resolved position.
    /// </summary>
    XYZ Resolve(XYZ point);
}
