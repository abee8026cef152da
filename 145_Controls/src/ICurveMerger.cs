using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Combines two curve lists into one.
/// </summary>
internal interface ICurveMerger
{
    IList<Curve> MergeCurves(Document doc, IList<Curve> firstCurves, IList<Curve> secondCurves);
}
