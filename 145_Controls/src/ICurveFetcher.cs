using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

internal interface ICurveFetcher
{
    /// <summary>
    /// Reads curves from one element id in the document.
    /// </summary>
    IList<Curve> FetchCurves(Document p0, ElementId p1);
}
