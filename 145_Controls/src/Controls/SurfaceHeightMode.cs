/*
 * Two height modes: AlongSurface is 0 and the default, Absolute is 1.
 */
namespace Controls;

internal enum SurfaceHeightMode
{
    AlongSurface = 0,
    Absolute = 1,
}
