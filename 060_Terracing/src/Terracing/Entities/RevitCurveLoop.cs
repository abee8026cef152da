/*
 * A growing chain of Revit curves kept in head-to-tail order. A candidate curve is attached at the
 * tail or the head when one of its endpoints almost equals that end. If it points the wrong way,
 * it is reversed so the chain stays continuous for CurveLoop.Create.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Terracing.Entities
{
    public class RevitCurveLoop
    {
        private readonly IList<Curve> _curves;

        public RevitCurveLoop(Curve startCurve)
        {
            _curves = new List<Curve>
            {
                startCurve
            };
        }

        public bool TryAdd(Curve curve)
        {
            return TryAddToEnd(curve) || TryAddToStart(curve);
        }

        public CurveLoop AsLoop()
        {
            return CurveLoop.Create(_curves);
        }

        /// <summary>
        /// Appends the curve as is when its start meets the chain's end, or reversed when its end
        /// does.
        /// </summary>
        private bool TryAddToEnd(Curve curve)
        {
            var endPoint = _curves.Last().GetEndPoint(1);
            if (endPoint.IsAlmostEqualTo(curve.GetEndPoint(0)))
            {
                _curves.Add(curve);
                return true;
            }

            if (!endPoint.IsAlmostEqualTo(curve.GetEndPoint(1))) return false;

            _curves.Add(curve.CreateReversed());
            return true;
        }

        /// <summary>
        /// Prepends the curve as is when its end meets the chain's start, or reversed when its
        /// start does.
        /// </summary>
        private bool TryAddToStart(Curve curve)
        {
            var startPoint = _curves.First().GetEndPoint(0);
            if (startPoint.IsAlmostEqualTo(curve.GetEndPoint(1)))
            {
                _curves.Insert(0, curve);
                return true;
            }

            if (!startPoint.IsAlmostEqualTo(curve.GetEndPoint(0))) return false;

            _curves.Insert(0, curve.CreateReversed());
            return true;
        }
    }
}
