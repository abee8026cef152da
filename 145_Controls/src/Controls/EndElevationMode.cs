/*
 * Two end elevation modes: FixEndElevation is 0 and the default, FixSlope is 1.
 */
namespace Controls;

internal enum EndElevationMode
{
    FixEndElevation = 0,
    FixSlope = 1,
}
