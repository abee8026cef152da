/*
 * Declares two internal unit kinds: Length and Slope.
 */
namespace InsertCivilData.Common
{
    internal enum InternalUnitType
    {
        Length,
        Slope
    }
}
