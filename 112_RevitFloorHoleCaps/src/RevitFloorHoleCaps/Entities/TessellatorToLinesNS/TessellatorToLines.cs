/*
 * Replaces every curve of a loop with straight lines between its tessellation points and drops
 * pieces shorter than 1 mm. It then stretches lines to close the gaps those drops leave, and
 * rebuilds a CurveLoop from the result.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace RevitFloorHoleCaps.Entities.TessellatorToLinesNS
{
    public class TessellatorToLines : ITessellatorToLines
    {
        private const double MinimumLineLength = 0.0032808398950131233; // 1 mm in feet

        public TessellatorToLines()
        { }

        public CurveLoop Tessellate(CurveLoop curveLop)
        {
            var resultLines = curveLop.SelectMany(Tessellate).ToList();
            var resultCurves = AdjustLoopEndings(resultLines).Cast<Curve>();
            return CurveLoop.Create(resultCurves.ToList());
        }
        /// <summary>
        /// Any line whose end is more than 1e-05 from the next line's start is rebuilt to end at
        /// that start, and the last line pairs with the first. For example, with points p0, p1, p2,
        /// p3 where p1→p2 is under 1 mm, that piece is dropped, so p0→p1 is rebuilt as p0→p2.
        /// </summary>
        private IList<Line> AdjustLoopEndings(List<Line> lines)
        {
            var newCurves = new List<Line>(lines);
            for (var i = 0; i < newCurves.Count; i++)
            {
                var line = newCurves[i];
                var nextInt = i == newCurves.Count - 1 ? 0 : i + 1;
                var nextCurve = newCurves[nextInt];
                var end = line.GetEndPoint(1);
                var start = nextCurve.GetEndPoint(0);
                if (end.DistanceTo(start) < 1e-05) continue;
                var reworkedCurve = Line.CreateBound(line.GetEndPoint(0), start);
                newCurves[i] = reworkedCurve;
            }
            return newCurves;
        }

        private IEnumerable<Line> Tessellate(Curve curve)
        {
            var returnList = new List<Line>();
            var tessellation = curve.Tessellate();

            // n tessellation points give at most n-1 lines.
            for (var i = 0; i < tessellation.Count - 1; i++)
            {
                var p1 = tessellation[i];
                var p2 = tessellation[i + 1];
                if (p2.DistanceTo(p1) >= MinimumLineLength)
                {
                    returnList.Add(Line.CreateBound(p1, p2));
                }
            }
            return returnList;
        }
    }
}
