using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// The meaning of the bool is set by the implementation.
/// </summary>
internal interface ICurveTrimmer
{
    IList<Curve> TrimCurves(Element element, IList<Curve> curves, bool flag);
}
