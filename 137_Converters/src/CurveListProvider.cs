/*
 * Returns the inherited curveSet of a contour shape as a list of curves.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

internal sealed class CurveListProvider : ContourShapeBase
{
  public IList<Curve> GetCurves()
  {
    return curveSet.ToList();
  }
}
