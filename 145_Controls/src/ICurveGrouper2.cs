using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

internal interface ICurveGrouper2
{
    /// <summary>
    /// Takes curve options alongside the curves.
    /// </summary>
    IList<List<Curve>> GroupCurves(IList<Curve> p0, CurveOptions p1);
}
