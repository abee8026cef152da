using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using DisperseElementsNew.FindMyHostManagerNS.HostElementsCollectorNS.ExportHostElementCollectorNS;

/// <summary>
/// Chains loose curves into CurveLoops by matching endpoints. Each loop starts from the first
/// remaining curve and grows at both ends.
/// </summary>
internal static partial class CurveLoopBuilder {
    /// <summary>
    /// Собирает контуры из заданных кривых.
    /// </summary>
    /// <param name="curves">Список кривых.</param>
    /// <param name="flat">Разрешить присоединение развёрнутых кривых.</param>
    /// <param name="tolerance">Допуск совпадения концов кривых.</param>
    /// <returns>Коллекция контуров.</returns>
    public static IEnumerable<CurveLoop> BuildCurveLoops( IList<Curve> curves,
        bool flat,
        double? tolerance ) {
        // Works on a copy, so the caller's list is left intact.
        var sourceCurves = new List<Curve>( curves );
        // The default tolerance is 1e-6 when none is given.
        var maxDistance = tolerance ?? 1e-6;

        while ( sourceCurves.Count > 0 ) {
            var loop = new List<Curve> { sourceCurves[ 0 ] };
            sourceCurves.RemoveAt( 0 );

            bool found;
            // Repeats until no curve attaches. Each success removes one curve, so the loop always
            // ends.
            do {
                found = TryAttachCurve( sourceCurves, loop, flat, maxDistance );
            } while ( found );

            // CurveLoop.Create receives whatever chain formed. Unconnected leftovers start their
            // own loop on the next pass.
            yield return CurveLoop.Create( loop );
        }
    }

    /// <summary>
    /// Добавляет к контуру одну из кривых, если её конец совпадает с началом или концом контура.
    /// </summary>
    /// <param name="source">Оставшиеся кривые.</param>
    /// <param name="loop">Собираемый контур.</param>
    /// <param name="allowReversed">Разрешить развёрнутые кривые.</param>
    /// <param name="tolerance">Допуск.</param>
    /// <returns>True, если кривая добавлена; иначе false.</returns>
    private static bool TryAttachCurve( IList<Curve> source,
        IList<Curve> loop,
        bool allowReversed,
        double tolerance ) {
        if ( !( loop?.Any() ?? false ) )
            return false;

        var first = loop.FirstOrDefault();
        var last = loop.LastOrDefault();

        for ( int i = 0; i < source.Count; i++ ) {
            var curve = source[ i ];

            // Forward matches are tried before reversed ones, and the first fitting curve in list
            // order wins.
            if ( last.GetEndPoint( 1 ).DistanceTo( curve.GetEndPoint( 0 ) ) < tolerance ) {
                loop.Add( curve );
                source.Remove( curve );
                return true;
            }

            if ( first.GetEndPoint( 0 ).DistanceTo( curve.GetEndPoint( 1 ) ) < tolerance ) {
                loop.Insert( 0, curve );
                source.Remove( curve );
                return true;
            }

            if ( allowReversed ) {
                if ( first.GetEndPoint( 0 ).DistanceTo( curve.GetEndPoint( 0 ) ) < tolerance ) {
                    loop.Insert( 0, curve.CreateReversed() );
                    source.Remove( curve );
                    return true;
                }

                if ( last.GetEndPoint( 1 ).DistanceTo( curve.GetEndPoint( 1 ) ) < tolerance ) {
                    loop.Add( curve.CreateReversed() );
                    source.Remove( curve );
                    return true;
                }
            }
        }

        return false;
    }
}
