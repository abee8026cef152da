/*
 * Declares two rotation directions, with Undefined as a third value.
 */
namespace InsertCivilData.Common
{
    internal enum RotationType
    {
        Clockwise,
        CounterClockwise,
        Undefined
    }
}
