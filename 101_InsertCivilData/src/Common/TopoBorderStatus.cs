/*
 * Whether a topography border bounds solid surface or a hole.
 */
namespace InsertCivilData.Common
{
    internal enum TopoBorderStatus
    {
        Solid,
        Hole
    }
}
