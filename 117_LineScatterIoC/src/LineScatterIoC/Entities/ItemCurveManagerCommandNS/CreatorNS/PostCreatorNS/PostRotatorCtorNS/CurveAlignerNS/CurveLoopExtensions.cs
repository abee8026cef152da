using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace LineScatterIoC.Entities.ItemCurveManagerCommandNS.CreatorNS.PostCreatorNS.PostRotatorCtorNS.CurveAlignerNS
{
    /// <summary>
    /// Builds a loop from curves already sorted end to start (CurveGeometryHelpers.ConnectCurvesIntoLoops chains
    /// them from the first to the last).
    /// </summary>
    internal static class CurveLoopExtensions
    {
        public static CurveLoop Establish_By_SortedCurves(this CurveLoop loop, Curve first, Curve last, IList<Curve> sortedCurves)
        {
            foreach (var curve in sortedCurves)
                loop.Append(curve);
            return loop;
        }
    }
}
