/*
 * Turns each of the three handled TestStatus values into a brush and a text label for display, and
 * throws ArgumentOutOfRangeException for any other value, including undefined casts.
 */
using System;
using System.Windows.Media;
using UltimateTopographyEditTool.Tests.Common;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

#nullable enable

internal static class TestStatusExtensions
{
    /// <summary>
    /// Returns the shared predefined brushes, so callers should not modify them: green for Succeed,
    /// red for NotSucceed, coral for SucceedWithClause.
    /// </summary>
    public static SolidColorBrush ToBrush(this TestStatus status) =>
        status switch
        {
            TestStatus.Succeed           => Brushes.Green,
            TestStatus.NotSucceed        => Brushes.Red,
            TestStatus.SucceedWithClause => Brushes.Coral,
            _                            => throw new ArgumentOutOfRangeException(nameof(status), status, null),
        };

    /// <summary>
    /// Labels are fixed English strings.
    /// </summary>
    internal static string ToLabel(this TestStatus status) =>
        status switch
        {
            TestStatus.Succeed           => "Success",
            TestStatus.NotSucceed        => "Failed",
            TestStatus.SucceedWithClause => "With Clause",
            _                            => throw new ArgumentOutOfRangeException(nameof(status), status, null),
        };
}
