using Autodesk.Revit.DB;
using System.Collections.Generic;

/// <summary>
/// Projects curves onto a plane.
/// </summary>
internal interface ICurveProjector
{
    /// <summary>
    /// Returns a new list; curves that cannot be projected may be left out.
    /// </summary>
    IList<Curve> ProjectCurves(IList<Curve> curves, Plane plane);
}
