/*
 * Splits an unordered set of Revit curves into curve loops by chaining curves end to end. Each
 * loop starts from the first remaining curve and keeps taking any curve that RevitCurveLoop can
 * attach at either end.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Terracing.Entities;

namespace Terracing.CurveFunctions
{
    public class RevitCurveLoopsFactory
    {
        public RevitCurveLoopsFactory()
        {
        }

        public IEnumerable<CurveLoop> CreateLoops(IEnumerable<Curve> curves)
        {
            var curvesList = new List<Curve>(curves);
            var loops = new List<RevitCurveLoop>();

            while (curvesList.Any())
            {
                var loop = new RevitCurveLoop(curvesList.First());
                curvesList.RemoveAt(0);
                // The body is empty on purpose. Each call attaches at most one curve, so the loop
                // repeats until no remaining curve fits.
                while (CheckCurveAdded(loop, curvesList))
                {
                }

                loops.Add(loop);
            }

            return loops.Select(loop => loop.AsLoop());
        }

        private static bool CheckCurveAdded(RevitCurveLoop loop, ICollection<Curve> curvesList)
        {
            foreach (var curve in curvesList)
            {
                if (!loop.TryAdd(curve)) continue;
                // Removing inside the foreach works only because the method returns at once,
                // before the enumerator moves on.
                curvesList.Remove(curve);
                return true;
            }

            return false;
        }
    }
}
