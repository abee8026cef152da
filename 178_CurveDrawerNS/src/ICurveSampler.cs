using Autodesk.Revit.DB;
using System.Collections.Generic;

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
