using System.Collections.Generic;
using Autodesk.Revit.DB;

internal interface IEdgeJoiner
{
    /// <summary>
    /// Takes curve items with a point.
    /// </summary>
    IList<SketchAlignment> JoinEdges(IList<CurveItem> p0, XYZ p1);
}
