/*
 * Four split methods valued 0 to 3, with DistanceBetweenPoints first and the default.
 */
namespace Controls;

internal enum SplitMethod
{
    DistanceBetweenPoints = 0,
    DivideIntoSegments = 1,
    SmartPoints = 2,
    SimpleTesselation = 3,
}
