/*
 * Collects curve loops for a floor sketch at a fixed elevation, normalizing orientation as loops
 * are added: outer loops are stored counterclockwise and inner loops clockwise about +Z. Loops
 * that need reversing are copied first, so the caller's loop is left unchanged.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace MatchSlope.Common
{
    public class RevitFloorSketch
    {
        /// <summary>
        /// The elevation is only stored; loops are neither checked against it nor moved to it.
        /// </summary>
        private readonly double _elevation;
        private readonly List<CurveLoop> _outerLoops = new List<CurveLoop>();
        private readonly List<CurveLoop> _innerLoops = new List<CurveLoop>();

        public RevitFloorSketch(double elevation)
        {
            _elevation = elevation;
        }

        public double Elevation
        {
            get
            {
                return _elevation;
            }
        }

        public IReadOnlyCollection<CurveLoop> OuterLoops
        {
            get
            {
                return _outerLoops;
            }
        }

        public IReadOnlyCollection<CurveLoop> InnerLoops
        {
            get
            {
                return _innerLoops;
            }
        }

        public void AddOuter(CurveLoop curveLoop)
        {
            if (curveLoop.IsCounterclockwise(XYZ.BasisZ))
            {
                _outerLoops.Add(curveLoop);
                return;
            }

            // The copy is flipped, e.g. a clockwise square is stored as its counterclockwise copy.
            var newLoop = CurveLoop.CreateViaCopy(curveLoop);
            newLoop.Flip();
            _outerLoops.Add(newLoop);
        }

        public void AddInner(CurveLoop curveLoop)
        {
            if (curveLoop.IsCounterclockwise(XYZ.BasisZ))
            {
                var newLoop = CurveLoop.CreateViaCopy(curveLoop);
                newLoop.Flip();
                _innerLoops.Add(newLoop);
                return;
            }
            // An inner loop that is already clockwise is stored as the same instance, not a copy.
            _innerLoops.Add(curveLoop);
        }
    }
}
