/*
 * Splits an ordered sequence of visible points into runs of consecutive connected points, and
 * turns each long enough run into a visible contour for the given view point. Get drains a stack
 * in input order and grows each run by recursion while the next point connects to the previous
 * one. The final run may then wrap onto the first run before short runs are filtered out.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ContoursUniterNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.VisibleContoursCollectorNS
{
    internal class VisibleContoursDefiner : IVisibleContoursDefiner
    {
        public IList<VisibleContour> Get(IList<VisiblePoint> visiblePoints, XYZ viewPoint)
        {
            // Reversing before pushing makes Pop return points in their original order, so the
            // runs follow the input sequence.
            var stackPoints = new Stack<VisiblePoint>(visiblePoints.Reverse());
            var resultSetOfSets = new List<IList<VisiblePoint>>();

            while (stackPoints.Any())
            {
                var startPoint = stackPoints.Pop();
                var set = new List<VisiblePoint>() { startPoint };
                CollectSetOfPoints(startPoint, set, stackPoints);
                resultSetOfSets.Add(set);
            }

            TryToConnectLastAndFirst(resultSetOfSets);

            // Only runs of four or more points become contours; for example, runs [A,B,C] and
            // [D,E] with E connected to A merge into [D,E,A,B,C], which is kept.
            return resultSetOfSets.Where(x => x.Count > 3).Select(s => new VisibleContour(s, viewPoint)).ToList();
        }

        /// <summary>
        /// Joins the last group to the front of the first when the last point connects to the
        /// first. With fewer than two groups it does nothing.
        /// </summary>
        private void TryToConnectLastAndFirst(List<IList<VisiblePoint>> result)
        {
            if (result.Count < 2)
                return;

            var lastSet = result.Last();
            var lastPoint = lastSet.Last();
            var firstSet = result.First();
            var firstPoint = firstSet.First();

            if (AreConnected(lastPoint, firstPoint))
            {
                var setToAdd = lastSet.Concat(firstSet).ToList();
                result.RemoveAt(0);
                // After index 0 is removed, the old last group is still at the end, so this
                // removes exactly the other merged group.
                result.RemoveAt(result.Count - 1);
                result.Add(setToAdd);
            }
        }

        private void CollectSetOfPoints(VisiblePoint startPoint, List<VisiblePoint> set, Stack<VisiblePoint> stack)
        {
            if (!stack.Any())
                return;

            // Peek rather than Pop leaves a non-connecting point on the stack to start the next
            // run.
            var nextPoint = stack.Peek();

            if (AreConnected(startPoint, nextPoint))
            {
                stack.Pop();
                set.Add(nextPoint);
                CollectSetOfPoints(nextPoint, set, stack);
            }
        }

        private bool AreConnected(VisiblePoint startPoint, VisiblePoint nextPoint)
        {
            return startPoint.IsConnectingPoint(nextPoint);
        }
    }
}
