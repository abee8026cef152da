using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace CurbRampCreator.Common
{
    /// <summary>
    /// Chains boundary curves into loops and orients them: the first (outer) loop counterclockwise,
    /// the inner loops clockwise, seen from above.
    /// </summary>
    public static class CurveLoopsBL
    {
        public static IEnumerable<CurveLoop> CreateCurveLoops(List<Curve> curves)
        {
            return GeomUtils.SortByLoops(curves).Select(CurveLoop.Create);
        }

        public static void FlipCurveLoops(Document doc, List<CurveLoop> curveLoops)
        {
            for (int i = 0; i < curveLoops.Count; i++)
            {
                bool counterclockwise = curveLoops[i].IsCounterclockwise(XYZ.BasisZ);
                if (counterclockwise != (i == 0))
                {
                    curveLoops[i].Flip();
                }
            }
        }
    }
}
