/*
 * Maps StartPointStatus values to display labels and to the opposite end. Undefined is handled
 * like Start in both methods: it gets the start label, and End as its opposite.
 */
using System;
namespace InsertCivilData.Common;

internal static class StartPointStatusExtension
{
    public static string GetNodeName(this StartPointStatus status)
    {
        switch (status)
        {
            case StartPointStatus.Start:
                return "Начальная точка";
            case StartPointStatus.End:
                return "Конечная точка";
            case StartPointStatus.Undefined:
                return "Начальная точка";
            default:
                throw new ArgumentOutOfRangeException(nameof(status), status, null);
        }
    }

    /// <summary>
    /// Any value outside the three named members throws. A new enum member therefore needs a case
    /// here and in GetNodeName.
    /// </summary>
    public static StartPointStatus GetOppositeNode(this StartPointStatus status)
    {
        switch (status)
        {
            case StartPointStatus.Start:
                return StartPointStatus.End;
            case StartPointStatus.End:
                return StartPointStatus.Start;
            case StartPointStatus.Undefined:
                return StartPointStatus.End;
            default:
                throw new ArgumentOutOfRangeException(nameof(status), status, null);
        }
    }
}
