/*
 * Splits an ordered list of visible points into runs of consecutive connected points, as judged by
 * IsConnectingPoint. Runs that meet across the list's end are joined into one, and only runs of
 * three or more points become contours.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ContoursUniterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory.SelectionFilters;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.VisibleContoursCollectorNS
{
    internal class VisibleContoursDefiner : IVisibleContoursDefiner
    {
        public IList<VisibleContour> Get(IList<VisiblePoint> visiblePoints,XYZ viewPoint)
        {
            // Pushing the reversed list makes Pop return points in their original order, so p0 of
            // [p0,p1,p2] comes off first.
            var stack = new Stack<VisiblePoint>(visiblePoints.Reverse());
            var listOfListsOfAdjasenctPoints = new List<IList<VisiblePoint>>();

            while (stack.Any())
            {
                var point = stack.Pop();
                var list = new List<VisiblePoint> { point };
                // Connected followers are popped here, so no point lands in two chains.
                CollectSetOfPoints(point, list, stack);
                listOfListsOfAdjasenctPoints.Add(list);
            }

            TryToConnectLastAndFirst(listOfListsOfAdjasenctPoints);

            return listOfListsOfAdjasenctPoints
                .Where(x => x.Count > 2)
                .Select(s => new VisibleContour(s, viewPoint))
                .ToList();
        }

        private void TryToConnectLastAndFirst(List<IList<VisiblePoint>> result)
        {
            // Fewer than two chains are left as they are.
            if (result.Count < 2)
                return;

            var lastList = result.Last();
            var firstList = result.First();

            var last = lastList.Last();
            var first = firstList.First();

            if (!AreConnected(last, first))
                return;

            var newConnectedLine = lastList.Concat(firstList).ToList();

            // With chains [A,B,C] these steps give [B,C], then [B,C,CA], then [B,CA]; after the
            // Add, index Count-2 holds the old last chain.
            result.RemoveAt(0);
            result.Add(newConnectedLine);
            result.RemoveAt(result.Count - 2);
            return;
        }

        /// <summary>
        /// Recursion stops at an empty stack or at the first unconnected point, which stays on the
        /// stack to start the next chain.
        /// </summary>
        private void CollectSetOfPoints(VisiblePoint startPoint, List<VisiblePoint> set, Stack<VisiblePoint> stack)
        {
            if (!stack.Any())
                return;

            var nextPoint = stack.Peek();
            if (!AreConnected(startPoint, nextPoint))
                return;

            stack.Pop();
            set.Add(nextPoint);
            CollectSetOfPoints(nextPoint, set, stack);
        }

        private bool AreConnected(VisiblePoint startPoint, VisiblePoint nextPoint)
        {
            return startPoint.IsConnectingPoint(nextPoint);
        }
    }
}
