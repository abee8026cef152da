/*
 * Shapes a vertical curve fillet can take: circular, parabolic, asymmetric, or undefined.
 */
namespace InsertCivilData.Common
{
    internal enum VerticalCurveFillet
    {
        Circular,
        Parabolic,
        Asymmetric,
        Undefined
    }
}
