/*
 * Declares Start, End, and Undefined as start-point status values.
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
