/*
 * Contract pairing a curve loop with a set of points and returning the matched CurveLoop.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace RevitFloorHoleCaps.Entities.CurveLoopMatcherNS
{
    public interface ICurveLoopMatcher
    {
        CurveLoop Match(CurveLoop curveLoop, IList<XYZ> points);
    }
}
