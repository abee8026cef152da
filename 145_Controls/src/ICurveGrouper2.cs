using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface ICurveGrouper2
{
    /// <summary>
    /// Takes curve options alongside the curves.
    /// </summary>
    IList<List<Curve>> GroupCurves(IList<Curve> p0, CurveOptions p1);
}
