using System.Collections.Generic;
using Autodesk.Revit.DB;

internal interface ICurveSorter
{
    IList<Curve> SortCurves(IList<Curve> curves);
}
