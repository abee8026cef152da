/*
 * Declares two station interval kinds: Whole and Intervals.
 */
namespace InsertCivilData.Common
{
    internal enum StationIntervalType
    {
        Whole,
        Intervals,
    }
}
