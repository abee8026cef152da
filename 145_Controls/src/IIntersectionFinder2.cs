using System.Collections.Generic;
using Autodesk.Revit.DB;

internal interface IIntersectionFinder2
{
    /// <summary>
    /// Compares two curve lists and returns points.
    /// </summary>
    IList<XYZ> FindIntersectionPoints(IList<Curve> p0, IList<Curve> p1);
}
