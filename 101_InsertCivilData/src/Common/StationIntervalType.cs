/*
 * Whether stations are taken as one whole range or in intervals.
 */
namespace InsertCivilData.Common
{
    internal enum StationIntervalType
    {
        Whole,
        Intervals
    }
}
