using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IPointFilter
{
    /// <summary>
    /// Takes a point list with its document and returns points.
    /// </summary>
    IList<XYZ> FilterPoints(Document p0, IList<XYZ> p1);
}
