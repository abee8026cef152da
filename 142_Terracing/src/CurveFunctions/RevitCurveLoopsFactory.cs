namespace Terracing.CurveFunctions
{
    using System.Collections.Generic;
    using System.Linq;
    using Autodesk.Revit.DB;
    using Entities;

    /// <summary>
    /// Factory for <see cref="CurveLoop" />s.
    /// </summary>
    public class RevitCurveLoopsFactory : AI.RevitFloorIsogypsumGenerator.Entities.ICurveLoopsFactory // the floor isogypsum generator's curve loop factory too
    {
        /// <summary>
        /// Creates a list of <see cref="CurveLoop" />s from <see cref="Curve"/>s.
        /// </summary>
        /// <param name="curves">The <see cref="Curve" />s.</param>
        /// <returns>The <see cref="CurveLoop" />s.</returns>
        public IEnumerable<CurveLoop> CreateLoops(IEnumerable<Curve> curves)
        {
            // Curves go into a copy, so the caller's sequence is never changed; an empty input
            // yields no loops.
            List<RevitCurveLoop> result = new List<RevitCurveLoop>();
            List<Curve> curveList = new List<Curve>(curves);

            while (curveList.Any())
            {
                // Each loop starts from the first remaining curve; a curve the loop never accepts
                // still comes out as a loop of its own.
                RevitCurveLoop loop = new RevitCurveLoop(curveList.First());
                curveList.RemoveAt(0);
                // Repeats until a full pass accepts nothing, so curves in any order still join, at
                // the cost of rescanning the rest after every accepted curve.
                while (TryAdd(loop, curveList))
                {
                }

                result.Add(loop);
            }

            return result.Select(x => x.AsLoop());
        }

        private static bool TryAdd(RevitCurveLoop curveLoop, ICollection<Curve> curves)
        {
            foreach (Curve curve in curves)
            {
                if (curveLoop.TryAdd(curve))
                {
                    // Removing during the foreach works only because the method returns at once;
                    // on a List, continuing the enumeration after Remove would throw.
                    curves.Remove(curve);
                    return true;
                }
            }

            return false;
        }
    }
}
