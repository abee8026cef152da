/*
 * Coordinate systems, adding inversed and center-to-center options to shared and project-internal.
 */
namespace InsertCivilData.Common
{
    internal enum CoordinateSystem
    {
        Shared,
        ProjectInternal,
        Inversed,
        CenterToCenter
    }
}
