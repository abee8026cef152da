/*
 * Gives the Russian display name of each StationIntervalType member. Any other value throws
 * ArgumentOutOfRangeException, so new members need a case here.
 */
using System;
namespace InsertCivilData.Common;

internal static class StationIntervalTypeExtensions
{
    internal static string GetName(this StationIntervalType type)
    {
        switch (type)
        {
            case StationIntervalType.Whole:
                return "Целый";
            case StationIntervalType.Intervals:
                return "Интервалы";
            default:
                throw new ArgumentOutOfRangeException(nameof(type), type, null);
        }
    }
}
