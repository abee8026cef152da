using System.Collections.Generic;
using Autodesk.Revit.DB;

internal interface ILineCollector
{
    /// <summary>
    /// Takes grouped lines and a point.
    /// </summary>
    IList<Line> CollectLines(IList<List<Line>> p0, XYZ p1);
}
