using System.Collections.Generic;
using Autodesk.Revit.DB;

internal interface IPointFilter
{
    /// <summary>
    /// Takes a point list with its document and returns points.
    /// </summary>
    IList<XYZ> FilterPoints(Document p0, IList<XYZ> p1);
}
