/*
 * Declares three vertical curve fillet kinds, with Undefined as a fourth value.
 */
namespace InsertCivilData.Common
{
    internal enum VerticalCurveFillet
    {
        Circular,
        Parabolic,
        Asymmetric,
        Undefined,
    }
}
