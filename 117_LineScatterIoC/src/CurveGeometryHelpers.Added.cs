using System;
using Autodesk.Revit.DB;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

/// <summary>
/// The point filters and text forms that ThinPointsByDistance and ParsePointStrings name: points are compared by the
/// text of a point in the host's form, "(x, y, z)", written in the invariant culture and read back without its brackets.
/// </summary>
internal static partial class CurveGeometryHelpers
{
    private static readonly Func<XYZ, bool> ZeroLengthFilter = point => point != null;

    private static readonly Func<XYZ, bool> NonZeroLengthFilter = point => point != null;

    private static readonly Func<XYZ, string> PointToStringSelector = point => string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0}, {1}, {2})", point.X, point.Y, point.Z);

    private static readonly Func<string, string> StringTrimmer = text => text.TrimStart('(');

    private static readonly Func<string, string> StringTrailingTrimmer = text => text.TrimEnd(')');

    private const string CoordinateSeparator = ",";
}
