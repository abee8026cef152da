/*
 * Declares Right, Left, and None as side values.
 */
namespace InsertCivilData.Common
{
    internal enum Side
    {
        Right,
        Left,
        None
    }
}
