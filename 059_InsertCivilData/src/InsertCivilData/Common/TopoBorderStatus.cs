/*
 * Declares four border kinds: Solid, Hole, Negative, and Positive.
 */
namespace InsertCivilData.Common
{
    internal enum TopoBorderStatus
    {
        Solid,
        Hole,
        Negative,
        Positive
    }
}
