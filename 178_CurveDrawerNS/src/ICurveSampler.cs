using System.Linq;
using System;
using Autodesk.Revit.DB;
using System.Collections.Generic;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Reduces curves to samples within a tolerance.
/// </summary>
internal interface ICurveSampler
{
    /// <summary>
    /// The points list gives positions that the sampling takes into account.
    /// </summary>
    IList<Curve> Sample(IList<Curve> curves, double tolerance, IList<XYZ> points);

}
