/*
 * Joins a new PairLftRght onto an existing one when the lines through the ends of their lftTop
 * points touch. Depending on which ends touch, the new points go before or after the existing
 * ones, and the new pair is reversed first in two of the cases. The existing pair is changed in
 * place, and the new pair too when it is reversed.
 */
using System.Collections.Generic;
using WalEditorAdvancedData;

namespace WalEditorAdvanced.General
{
    internal static class UnionWallsAndPoints
    {
        internal static void ReversePointsDirectionIfNeed(
            PairLftRght pairLftRghtExist,
            PairLftRght pairLftRghtNew)
        {
            // Only the first and last lftTop points are used, so each pair is treated as one
            // straight segment.
            iCurve l1 = new iCurve(pairLftRghtExist.lftTop.ZeroElem(), pairLftRghtExist.lftTop.LastElem());

            iCurve l2 = new iCurve(pairLftRghtNew.lftTop.ZeroElem(), pairLftRghtNew.lftTop.LastElem());

            var toutchPlace = l1.TouchPlace(l2, 3);

            switch (toutchPlace)
            {
                // No touch leaves both pairs unchanged.
                case Fn.TouchPlaceValue.NoTouch:

                    break;

                // End-end appends and start-start prepends, both without reversing the new pair.
                case Fn.TouchPlaceValue.EndEnd:
                    pairLftRghtExist.AddRange(pairLftRghtNew);
                    break;

                case Fn.TouchPlaceValue.StartStart:

                    pairLftRghtExist.InsertRange(0, pairLftRghtNew);
                    break;

                case Fn.TouchPlaceValue.EndStart:

                    // In the mixed cases the new pair is reversed before it is joined: end-start
                    // prepends it and start-end appends it.
                    pairLftRghtNew.Revers();

                    pairLftRghtExist.InsertRange(0, pairLftRghtNew);
                    break;

                case Fn.TouchPlaceValue.StartEnd:

                    pairLftRghtNew.Revers();

                    pairLftRghtExist.AddRange(pairLftRghtNew);
                    break;
            }
        }

        /// <summary>
        /// Reverses the list in place and returns the same list, so the call can be chained.
        /// </summary>
        private static List<T> ReverseList<T>(this List<T> list)
        {
            list.Reverse();
            return list;
        }
    }
}
