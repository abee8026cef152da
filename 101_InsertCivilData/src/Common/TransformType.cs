/*
 * The kind of transform applied: a rotation or a mirror.
 */
namespace InsertCivilData.Common
{
    internal enum TransformType
    {
        Rotation,
        Mirror
    }
}
