/*
 * Reduces a polyline of generic points to fewer points within a distance tolerance. Subclasses
 * supply only the squared point and segment distances, so any point type can be used. Simplify can
 * run an optional radial-distance pass first, then always runs an iterative Douglas-Peucker pass.
 * Both passes keep the first and last points, and they compare squared distances so no square
 * roots are needed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Terracing.CurveFunctions.Simplification
{
    public abstract class BaseSimplifier<T>
    {
        private readonly Func<T, T, bool> _equalityChecker;

        protected BaseSimplifier(Func<T, T, bool> equalityChecker)
        {
            _equalityChecker = equalityChecker;
        }

        /// <summary>
        /// A null list, or one with two or fewer points, comes back as the same instance. With
        /// highestQuality false, the cheaper radial pass thins the points before Douglas-Peucker.
        /// </summary>
        public IList<T> Simplify(IList<T> points, double tolerance, bool highestQuality)
        {
            if (points == null || points.Count <= 2)
                return points;

            // The subclass distances are squared, so the tolerance is squared to match. For
            // example, a tolerance of 1 gives 1, and 0.5 gives 0.25.
            var sqTolerance = tolerance * tolerance;
            if (!highestQuality)
            {
                points = SimplifyRadialDist(points, sqTolerance);
            }

            points = SimplifyDouglasPeucker(points, sqTolerance);
            return points;
        }

        /// <summary>
        /// Keeps a point only if its squared distance from the last kept point exceeds the
        /// tolerance. With tolerance 1, the points (0,0), (0.5,0) and (3,0) keep (0,0) and (3,0),
        /// because 0.25 ≤ 1 and 9 &gt; 1.
        /// </summary>
        private IList<T> SimplifyRadialDist(IList<T> points, double sqTolerance)
        {
            T point = default(T);

            T prevPoint = points[0];
            IList<T> newPoints = new List<T>();
            newPoints.Add(prevPoint);

            for (int i = 1; i < points.Count; i++)
            {
                point = points[i];

                if (GetSquareDistance(point, prevPoint) > sqTolerance)
                {
                    newPoints.Add(point);
                    prevPoint = point;
                }
            }

            // This appends the original last point when it was dropped, so the polyline's end
            // survives. point holds points[Count-1] here.
            if (!_equalityChecker(prevPoint, point))
                newPoints.Add(point);

            return newPoints.ToArray();
        }

        /// <summary>
        /// Runs Douglas-Peucker with an explicit stack instead of recursion. Each range's endpoints
        /// are already marked, and only marked points are returned, in their original order.
        /// </summary>
        private IList<T> SimplifyDouglasPeucker(IList<T> points, double sqTolerance)
        {
            int len = points.Count;

            var markers = new BitArray(len);
            markers.Set(0, true);
            markers.Set(len - 1, true);

            Stack<SegmentRange> stack = new Stack<SegmentRange>();

            stack.Push(new SegmentRange(0, len - 1));
            while (stack.Count > 0)
            {
                var first = stack.Pop();

                // index stays -1 only when maxSqDist stays 0. The squared tolerance is never
                // negative, so the branch that uses index is not taken in that case.
                int index = -1;
                var maxSqDist = 0d;
                for (int i = first.GetStartIndex() + 1; i < first.GetEndIndex(); i++)
                {
                    var sqDist = GetSquareSegmentDistance(points[i], points[first.GetStartIndex()], points[first.GetEndIndex()]);

                    if (sqDist > maxSqDist)
                    {
                        index = i;
                        maxSqDist = sqDist;
                    }
                }

                // For example, (1,2) lies between (0,0) and (2,0) at squared distance 4. With
                // tolerance 1, 4 > 1, so it is kept and both halves are examined.
                if (maxSqDist > sqTolerance)
                {
                    markers.Set(index, true);

                    // The split point is shared by both sub-ranges, so it acts as an endpoint of
                    // each.
                    stack.Push(new SegmentRange(first.GetStartIndex(), index));
                    stack.Push(new SegmentRange(index, first.GetEndIndex()));
                }
            }

            var resultPoints = new List<T>(CountMarkers(markers));
            for (var i = 0; i < markers.Count; i++)
            {
                if (markers[i])
                    resultPoints.Add(points[i]);
            }

            var result = resultPoints.ToArray();
            return result;
        }

        private int CountMarkers(BitArray markers)
        {
            int result = 0;
            for (int i = 0; i < markers.Length; i++)
            {
                if (markers[i])
                    result++;
            }

            return result;
        }

        /// <summary>
        /// Returns the squared distance between two points.
        /// </summary>
        protected abstract double GetSquareDistance(T p1, T p2);

        /// <summary>
        /// Returns the squared distance from p0 to the segment p1–p2.
        /// </summary>
        protected abstract double GetSquareSegmentDistance(T p0, T p1, T p2);

        private sealed class SegmentRange
        {
            private readonly int _first;
            private readonly int _second;

            public SegmentRange(int first, int second)
            {
                _first = first;
                _second = second;
            }

            public int GetStartIndex()
            {
                return _first;
            }

            public int GetEndIndex()
            {
                return _second;
            }
        }
    }
}
