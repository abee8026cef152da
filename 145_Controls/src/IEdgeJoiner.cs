using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IEdgeJoiner
{
    /// <summary>
    /// Takes curve items with a point.
    /// </summary>
    IList<SketchAlignment> JoinEdges(IList<CurveItem> p0, XYZ p1);
}
