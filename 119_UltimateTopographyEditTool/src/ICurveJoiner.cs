using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Tools;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// What the tool calls on SolidIntersectionBuilder, its implementation.
/// </summary>
internal interface ICurveJoiner
{
    IList<Curve> JoinCurves(Document doc, IList<Curve> geo1, IList<Curve> geo2);
}
