using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IPointStore
{
    /// <summary>
    /// The overload with points writes, the one without returns.
    /// </summary>
    void StorePoints(Document p0, IList<XYZ> p1);
    IList<XYZ> StorePoints(Document p0);
}
