/*
 * Declares comparing existing curve elements with new curves, returning element ids and final
 * curves as a named tuple, and testing whether two curve sets are equal.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.CurvesComparer
{
    internal interface ICurvesComparer
    {
        (IList<ElementId> resultElementIds, IList<Curve> newFinalCurves)Compare(IList<CurveElement> initialCurveElements, IList<Curve> newCurves);
        bool AreSetsEqual(IList<Curve> firstSet, IList<Curve> secondSet);
    }
}
