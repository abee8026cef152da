/*
 * The kind of internal unit a value is expressed in: length or slope.
 */
namespace InsertCivilData.Common
{
    internal enum InternalUnitType
    {
        Length,
        Slope
    }
}
