/*
 * Declares two transform kinds: Rotation and Mirror.
 */
namespace InsertCivilData.Common
{
    internal enum TransformType
    {
        Rotation,
        Mirror,
    }
}
