/*
 * Implements the simplifier's squared distances in the plane, using caller-supplied functions that
 * read X and Y from each point. No other coordinate of the point type is considered.
 */
using System;

namespace Terracing.CurveFunctions.Simplification
{
    public class Simplifier<T> : BaseSimplifier<T>
    {
        private readonly Func<T, double> _extractX;
        private readonly Func<T, double> _extractY;

        public Simplifier(Func<T, T, bool> equalityChecker, Func<T, double> xExtractor, Func<T, double> yExtractor)
            : base(equalityChecker)
        {
            _extractX = xExtractor;
            _extractY = yExtractor;
        }

        protected override double GetSquareDistance(T p1, T p2)
        {
            var dx = _extractX(p1) - _extractX(p2);
            var dy = _extractY(p1) - _extractY(p2);
            var result = dx * dx + dy * dy;
            return result;
        }

        /// <summary>
        /// Projects p0 onto the line through p1 and p2, clamps to the segment, and returns the
        /// squared distance. Note that dx and dy hold p2's coordinates, not differences. If t ≤ 0,
        /// or p1 equals p2, it measures to p1. For example, p0 (1,1), p1 (0,0) and p2 (2,0) give t
        /// = 2/4 = 0.5, so the closest point is (1,0) and the result is 1.
        /// </summary>
        protected override double GetSquareSegmentDistance(T p0, T p1, T p2)
        {
            var x = _extractX(p1);
            var y = _extractY(p1);
            var dx = _extractX(p2);
            var dy = _extractY(p2);

            var vx = _extractX(p0);
            var vy = _extractY(p0);
            var dx1 = dx - x;
            var dy1 = dy - y;

            if (dx1 != 0 || dy1 != 0)
            {
                var t = ((vx - x) * dx1 + (vy - y) * dy1) / (dx1 * dx1 + dy1 * dy1);

                if (t > 1)
                {
                    x = dx;
                    y = dy;
                }
                else if (t > 0)
                {
                    x += dx1 * t;
                    y += dy1 * t;
                }
            }

            dx1 = vx - x;
            dy1 = vy - y;

            var result = dx1 * dx1 + dy1 * dy1;
            return result;
        }
    }
}
