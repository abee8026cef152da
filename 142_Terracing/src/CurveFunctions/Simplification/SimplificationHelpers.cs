namespace Terracing.CurveFunctions.Simplification
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Simplification helpers.
    /// </summary>
    public class SimplificationHelpers
    {
        /// <summary>
        /// Simplifies a list of points.
        /// </summary>
        /// <typeparam name="T">The type of the point.</typeparam>
        /// <param name="points">The points.</param>
        /// <param name="equalityChecker">The equality checker.</param>
        /// <param name="xExtractor">The x extractor.</param>
        /// <param name="yExtractor">The y extractor.</param>
        /// <param name="tolerance">The simplification tolerance defaults to 1.</param>
        /// <param name="highestQuality">if set to <c>true</c> [highest quality].</param>
        /// <returns>
        /// The collection of simplified points.
        /// </returns>
        public static IList<T> Simplify<T>(IList<T> points, Func<T, T, bool> equalityChecker, Func<T, double> xExtractor, Func<T, double> yExtractor, double tolerance = 1d, bool highestQuality = false)
        {
            // A new Simplifier is built for each call with the given equality checker and
            // coordinate extractors, so this helper keeps nothing between calls and any point type
            // can be used.
            var simplifier = new Simplifier<T>(equalityChecker, xExtractor, yExtractor);
            return simplifier.Simplify(points, tolerance, highestQuality);
        }
    }
}
