using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

using CurveDrawerNS.Entities.CurveElementManagerNS;

internal static partial class CurveGeometry
{
    /// <summary>
    /// Получает цепочки кривых, непрерывных в группе кривых.
    /// </summary>
    /// <param name="sourceList">Набор кривых</param>
    /// <param name="tolerance">Допуск; если не задан, используется допуск по умолчанию.</param>
    /// <returns>Перечисление списков кривых, непрерывных друг с другом.</returns>
    public static IEnumerable<List<CurveFittingData>> groupContinuousLoops( List<CurveFittingData> sourceList, double? tolerance = null )
    {
        // Empty input yields a single null element rather than an empty sequence, so callers must
        // expect a null item.
        if( !sourceList.Any( ) )
            yield return null;

        // The source list is consumed: every curve is removed from it as it is placed in a loop,
        // so the caller's list ends empty.
        while( sourceList.Any( ) )
        {
            // The first remaining curve seeds the next group.
            List<CurveFittingData> loop = [sourceList.FirstOrDefault( )];

            sourceList.RemoveAt( 0 );

            // Repeats until a pass adds nothing, so curves that only join after others have been
            // attached are still picked up.
            do { }
            while( findContinuousCurves( sourceList, loop, tolerance ?? Tolerance ) );

            // A group that does not form a valid curve loop is still yielded, but as an empty
            // list, so the number of yielded items matches the number of groups found.
            List<CurveFittingData> resultLoop = [];
            try
            {
                // Used only as a check: CurveLoop.Create throws when the curves are not
                // contiguous, and the created loop itself is discarded.
                CurveLoop.Create( loop.Select( c => c.Curve ).ToList( ) );
                resultLoop = loop;
            }
            catch( Exception ) { }

            yield return resultLoop;
        }
    }

    /// <summary>
    /// Получает цепочки кривых, непрерывных в группе кривых.
    /// </summary>
    /// <param name="sourceList">Набор кривых</param>
    /// <param name="tolerance">Допуск; если не задан, используется допуск по умолчанию.</param>
    /// <returns>Перечисление списков кривых, непрерывных друг с другом.</returns>
    public static IEnumerable<List<EnvCurveElement>> groupContinuousLoops( List<EnvCurveElement> sourceList, double? tolerance = null )
    {
        // Same rule as the CurveFittingData overload: empty input yields one null item.
        if( !sourceList.Any( ) )
            yield return null;

        // Curves are taken out of the caller's list as they are grouped.
        while( sourceList.Any( ) )
        {
            List<EnvCurveElement> loop = [sourceList.FirstOrDefault( )];

            sourceList.RemoveAt( 0 );

            // Keeps extending the group until no further curve connects.
            do { }
            while( findContinuousCurves( sourceList, loop, tolerance ?? Tolerance ) );

            // Groups that fail the loop check come back as an empty list.
            List<EnvCurveElement> resultLoop = [];
            try
            {
                // Each element is converted with AsCurve before the check; the created loop is
                // thrown away.
                CurveLoop.Create( loop.Select( c => c.AsCurve( ) as Autodesk.Revit.DB.Curve ).ToList( ) );
                resultLoop = loop;
            }
            catch( Exception ) { }

            yield return resultLoop;
        }
    }

    /// <summary>
    /// Получает замкнутые контуры из кривых, непрерывных в группе кривых.
    /// </summary>
    /// <param name="sourceList">Набор кривых</param>
    /// <param name="ignoreDirection">Признак, передаваемый при поиске непрерывных кривых.</param>
    /// <param name="tolerance">Допуск; если не задан, используется допуск по умолчанию.</param>
    /// <returns>Перечисление контуров; null, если контур построить не удалось.</returns>
    public static IEnumerable<CurveLoop> groupContinuousLoops( List<Curve> sourceList, bool ignoreDirection = false, double? tolerance = null )
    {
        // Empty input yields a single null loop.
        if( !sourceList.Any( ) )
            yield return null;

        // Drains the caller's list; each pass removes at least the seed curve, so the loop ends.
        while( sourceList.Count > 0 )
        {
            List<Curve> loop = [sourceList.First( )];

            sourceList.RemoveAt( 0 );

            // ignoreDirection is passed on to the search so the matching there decides whether
            // reversed curves may join.
            do { }
            while( findContinuousCurves( sourceList, loop, ignoreDirection, tolerance ?? Tolerance ) );

            // Stays null when CurveLoop.Create throws, so one null is yielded for each group that
            // is not a valid loop.
            CurveLoop resultLoop = null;
            try
            {
                resultLoop = CurveLoop.Create( loop );
            }
            catch( Exception ) { }

            yield return resultLoop;
        }
    }
}
