/*
 * A single choice of right side, left side, or no side.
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
