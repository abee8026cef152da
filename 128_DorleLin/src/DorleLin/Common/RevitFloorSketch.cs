/*
 * Holds a floor boundary at one elevation as outer loops kept counterclockwise and inner loops
 * kept clockwise, seen from +Z.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace DorleLin.Common
{
    public class RevitFloorSketch
    {
        private readonly double elevation;
        private readonly List<CurveLoop> outerCurveLoops = new List<CurveLoop>();
        private readonly List<CurveLoop> innerCurveLoops = new List<CurveLoop>();
        public RevitFloorSketch(double elevation)
        {
            this.elevation = elevation;
        }
        public double Elevation
        {
            get { return elevation; }
        }

        /// <summary>
        /// Both properties expose the live lists, so loops added later appear through a reference
        /// obtained earlier.
        /// </summary>
        public IReadOnlyCollection<CurveLoop> OuterLoops
        {
            get
            {
                return outerCurveLoops;
            }
        }

        public IReadOnlyCollection<CurveLoop> InnerLoops
        {
            get
            {
                return innerCurveLoops;
            }
        }

        public void AddOuter(CurveLoop curveLoop)
        {
            // Make sure the loop has a CounterClockwise orientation
            if (curveLoop.IsCounterclockwise(XYZ.BasisZ))
            {
                outerCurveLoops.Add(curveLoop);
            }
            else
            {
                // A wrongly wound loop is copied before Flip so the caller's loop is never
                // altered; a correctly wound loop is stored as the same object.
                CurveLoop copy = CurveLoop.CreateViaCopy(curveLoop);
                copy.Flip();
                outerCurveLoops.Add(copy);
            }
        }

        public void AddInner(CurveLoop curveLoop)
        {
            // Make sure the loop has a Clockwise orientation (which is opposite of the outer ones)
            if (curveLoop.IsCounterclockwise(XYZ.BasisZ))
            {
                // Same copy-then-flip rule as AddOuter, with the winding reversed.
                CurveLoop copy = CurveLoop.CreateViaCopy(curveLoop);
                copy.Flip();
                innerCurveLoops.Add(copy);
            }
            else
            {
                innerCurveLoops.Add(curveLoop);
            }
        }
    }
}
