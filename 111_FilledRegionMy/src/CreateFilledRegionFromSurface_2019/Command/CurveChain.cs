/*
 * Splits curves into CurveLoops by repeatedly appending a remaining curve whose start point
 * matches the current loop's last end point. When none matches, the loop is stored and a new one
 * starts from the next unused curve. All progress lives in static fields, and the returned list is
 * the same object, cleared by the next call.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace CreateFilledRegionFromSurface_2019.Command
{
    public class CurveChain
    {
        private static CurveLoop s_curves = new CurveLoop();
        private static List<Curve> s_temp = new List<Curve>();

        private static IList<CurveLoop> s_result = new List<CurveLoop>();
        private static List<Curve> s_curveList = new List<Curve>();

        public static IList<CurveLoop> getCurveLoop(List<Curve> curves)
        {
            s_result.Clear();
            // An empty input makes First throw in getCurveLoop1.
            s_curveList = curves.GetRange(0, curves.Count);
            getCurveLoop1(s_curveList);
            return s_result;
        }

        private static void getCurveLoop1(List<Curve> curves)
        {
            s_curves.Append(curves.First());
            s_curveList.Remove(curves.First());
            getCurveLoop2(s_curveList);
        }

        private static void getCurveLoop2(List<Curve> curves)
        {
            var tempCurve = s_curves.Last();
            bool flag = false;
            for (int i = 0; i < curves.Count; i++)
            {
                if (tempCurve.GetEndPoint(1).IsAlmostEqualTo(curves[i].GetEndPoint(0)))
                {
                    s_curves.Append(curves[i]);
                    s_curveList.Remove(s_curveList[i]);
                    flag = true;
                    break;
                }
            }
            // Example: A(0→1), B(1→0), C(5→6) give [A,B], then, with no curve starting at 0, [C].
            // Curves are never reversed to make a match.
            if (flag == false || s_curveList.Count == 0)
            {
                s_result.Add(s_curves);
                s_curves = new CurveLoop();
                if (s_curveList.Count != 0)
                {
                    s_curves.Append(s_curveList.First());
                    s_curveList.Remove(s_curveList.First());
                }
            }
            if (s_curveList.Count > 0 || s_curves.Any()) getCurveLoop2(s_curveList);
        }
    }
}
