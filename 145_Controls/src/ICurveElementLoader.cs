using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface ICurveElementLoader
{
    /// <summary>
    /// The numeric argument goes with the curve elements into one operation.
    /// </summary>
    SurfaceEditOperation LoadCurveElements(IList<CurveElement> p0, double p1);
}
