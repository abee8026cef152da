using System.Collections.Generic;
using Autodesk.Revit.DB;

internal interface IPointStore
{
    /// <summary>
    /// The overload with points writes, the one without returns.
    /// </summary>
    void StorePoints(Document p0, IList<XYZ> p1);
    IList<XYZ> StorePoints(Document p0);
}
