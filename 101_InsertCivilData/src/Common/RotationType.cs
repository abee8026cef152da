/*
 * Turning direction: clockwise, counterclockwise, or undefined when neither applies.
 */
namespace InsertCivilData.Common
{
    public enum RotationType
    {
        Clockwise,
        CounterClockwise,
        Undefined
    }
}
