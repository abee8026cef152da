using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IIntersectionFinder2
{
    /// <summary>
    /// Compares two curve lists and returns points.
    /// </summary>
    IList<XYZ> FindIntersectionPoints(IList<Curve> p0, IList<Curve> p1);
}
