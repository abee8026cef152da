using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface ILineCollector
{
    /// <summary>
    /// Takes grouped lines and a point.
    /// </summary>
    IList<Line> CollectLines(IList<List<Line>> p0, XYZ p1);
}
