using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface ICurveFetcher
{
    /// <summary>
    /// Reads curves from one element id in the document.
    /// </summary>
    IList<Curve> FetchCurves(Document p0, ElementId p1);
}
