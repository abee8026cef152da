using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// The tuple returns a single curve list plus a list of curve loops for one element.
/// </summary>
internal interface ICurveLoopExtractor
{
    (IList<Curve>, IList<IList<Curve>>) ExtractCurveLoops(Document doc, ElementId id);
}
