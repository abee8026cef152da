/*
 * Chains curves into an ordered run that can be turned into a Revit CurveLoop. Each added curve is
 * attached at the tail when one of its ends meets the last curve's end point. Otherwise it is
 * attached at the head when it meets the first curve's start. A curve whose matching end points
 * the wrong way is reversed first.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace Terracing.Entities
{
    public class RevitCurveLoop
    {
        private readonly IList<Curve> curves;

        public RevitCurveLoop(Curve startCurve)
        {
            curves = new List<Curve>() { startCurve };
        }

        /// <summary>
        /// The tail is tried first. A curve that touches neither end returns false and is not
        /// stored, so the caller must retry it after more pieces are added.
        /// </summary>
        public bool TryAdd(Curve curve) => TryAddAtTheEnd(curve) || TryInsertInTheBeginning(curve);

        /// <summary>
        /// Builds the loop from the curves in their stored order.
        /// </summary>
        public CurveLoop AsLoop() => CurveLoop.Create(curves);

        private bool TryAddAtTheEnd(Curve curve)
        {
            var endPoint = curves.Last().GetEndPoint(1);

            if (endPoint.IsAlmostEqualTo(curve.GetEndPoint(0)))
            {
                curves.Add(curve);
                return true;
            }

            // Example: the tail ends at P and the curve runs Q→P, so the reversed copy P→Q is
            // appended.
            if (endPoint.IsAlmostEqualTo(curve.GetEndPoint(1)))
            {
                curves.Add(curve.CreateReversed());
                return true;
            }

            return false;
        }

        private bool TryInsertInTheBeginning(Curve curve)
        {
            var startPoint = curves.First().GetEndPoint(0);

            if (startPoint.IsAlmostEqualTo(curve.GetEndPoint(1)))
            {
                curves.Insert(0, curve);
                return true;
            }

            // The curve starts where the chain starts, so its reverse is put in front to end at
            // that point.
            if (startPoint.IsAlmostEqualTo(curve.GetEndPoint(0)))
            {
                curves.Insert(0, curve.CreateReversed());
                return true;
            }

            return false;
        }
    }
}
