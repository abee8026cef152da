/*
 * Maps a ClauseResult to the brush and the ConstTranslateMessages text used to show it, and the
 * two switches cover the same three values so that a color and its label stay paired.
 */
using Microsoft.Win32;
using ResultingSurfaceIoC.Model;
using System;
using System.Windows.Media;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal static class ResultColorExtensions {

    public static System.Windows.Media.SolidColorBrush ToBrush(this ClauseResult input)
    {
        switch (input)
        {
            case ClauseResult.Succeed:
                return Brushes.Green;
            case ClauseResult.NotSucceed:
                return Brushes.Red;
            case ClauseResult.SucceedWithClause:
                return Brushes.Coral;
            default:
                // Any value outside the three named ones, such as a cast integer with no member,
                // ends here and is reported with the value itself.
                throw new ArgumentOutOfRangeException(nameof(input), input, null);
        }
    }

    public static string ToDisplayText(this ClauseResult input)
    {
        switch (input)
        {
            case ClauseResult.Succeed:
                return ConstTranslateMessages.Succeed;
            case ClauseResult.NotSucceed:
                return ConstTranslateMessages.NotSucceed;
            case ClauseResult.SucceedWithClause:
                return ConstTranslateMessages.SucceedWithClause;
            default:
                throw new ArgumentOutOfRangeException(nameof(input), input, null);
        }
    }
}
