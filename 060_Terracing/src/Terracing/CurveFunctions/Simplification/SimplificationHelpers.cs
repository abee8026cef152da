/*
 * Static entry point that builds a Simplifier from the caller's equality check and X/Y extractors
 * and runs it. The defaults are tolerance 1 and the faster path, which runs the radial pass before
 * Douglas-Peucker.
 */
using System;
using System.Collections.Generic;

namespace Terracing.CurveFunctions.Simplification
{
    public class SimplificationHelpers
    {
        public SimplificationHelpers()
        {
        }

        public static IList<T> Simplify<T>(
            IList<T> points,
            Func<T, T, bool> equalityChecker,
            Func<T, double> xExtractor,
            Func<T, double> yExtractor,
            double tolerance = 1,
            bool highestQuality = false)
        {
            var simplifier = new Simplifier<T>(equalityChecker, xExtractor, yExtractor);
            IList<T> result = simplifier.Simplify(points, tolerance, highestQuality);
            return result;
        }
    }
}
