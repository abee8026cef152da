/*
 * Collects a floor sketch's boundary loops in a fixed orientation: outer loops counter-clockwise
 * about +Z and inner loops clockwise, flipping a copy when a loop arrives the other way round.
 * OuterLoopBoundingBoxes rebuilds one padded rectangle around all outer loops on every read, so it
 * reflects loops added since the last access.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace RevitFloorHoleCaps.Entities.Sketches
{
    public class RevitFloorSketch : IFloorSketch
    {
        private readonly List<CurveLoop> outerLoops = new List<CurveLoop>();
        private readonly List<CurveLoop> innerLoops = new List<CurveLoop>();

        public RevitFloorSketch(double elevation)
        {
            Elevation = elevation;
        }
        public double Elevation { get; }

        public IReadOnlyCollection<CurveLoop> OuterLoops => outerLoops;
        public IReadOnlyCollection<CurveLoop> OuterLoopBoundingBoxes => GetBoundingBoxCurveLoops();

        private IReadOnlyCollection<CurveLoop> GetBoundingBoxCurveLoops()
        {
            return new List<CurveLoop>() { GetBoundingBoxCurveLoop()};
        }

        private CurveLoop GetBoundingBoxCurveLoop()
        {
            // If no outer loop has been added, the Min and First calls below throw
            // InvalidOperationException.
            var points = OuterLoops.SelectMany(x => x.SelectMany(y => y.Tessellate())).ToList();
            // Pads by one internal unit on each side: points spanning x 0..10 and y 0..5 give a
            // rectangle from (-1,-1) to (11,6).
            var xMin = points.Min(p => p.X) - 1;
            var xMax = points.Max(p => p.X) + 1;
            var yMin = points.Min(p => p.Y) - 1;
            var yMax = points.Max(p => p.Y) + 1;
            var zVal = points.First().Z; // Floors are flat
            // Corners run counter-clockwise about +Z, matching stored outer loops; the last edge
            // wraps back to the first corner to close the loop.
            var itsPoints = new List<XYZ>()
            {
                new XYZ(xMin, yMin, zVal),
                new XYZ(xMax, yMin, zVal),
                new XYZ(xMax, yMax, zVal),
                new XYZ(xMin, yMax, zVal),
            };

            var curveLoop = new CurveLoop();
            for (var i = 0; i < itsPoints.Count; i++)
            {
                var nextInt = i == itsPoints.Count - 1 ? 0 : i + 1;
                curveLoop.Append(Line.CreateBound(itsPoints[i], itsPoints[nextInt]));
            }

            return curveLoop;
        }


        public IReadOnlyCollection<CurveLoop> InnerLoops => innerLoops;

        public void AddOuter(CurveLoop curveLoop)
        {
            // Counter-clockwise input is stored as the same instance; otherwise a flipped copy is
            // stored, leaving the caller's loop unchanged.
            if (curveLoop.IsCounterclockwise(XYZ.BasisZ))
            {
                outerLoops.Add(curveLoop);
                return;
            }

            var reversedCurveLoop = CurveLoop.CreateViaCopy(curveLoop);
            reversedCurveLoop.Flip();
            outerLoops.Add(reversedCurveLoop);
        }

        public void AddInner(CurveLoop curveLoop)
        {
            // Mirror of AddOuter, so that inner loops always end up clockwise.
            if (curveLoop.IsCounterclockwise(XYZ.BasisZ))
            {
                var reversedCurveLoop = CurveLoop.CreateViaCopy(curveLoop);
                reversedCurveLoop.Flip();
                innerLoops.Add(reversedCurveLoop);
                return;
            }

            innerLoops.Add(curveLoop);
        }
    }
}
