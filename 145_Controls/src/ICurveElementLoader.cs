using System.Collections.Generic;
using Autodesk.Revit.DB;

internal interface ICurveElementLoader
{
    /// <summary>
    /// The numeric argument goes with the curve elements into one operation.
    /// </summary>
    SurfaceEditOperation LoadCurveElements(IList<CurveElement> p0, double p1);
}
