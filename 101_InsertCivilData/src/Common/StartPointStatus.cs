/*
 * Whether a point is a start point, an end point, or undefined.
 */
namespace InsertCivilData.Common
{
    internal enum StartPointStatus
    {
        Start,
        End,
        Undefined
    }
}
