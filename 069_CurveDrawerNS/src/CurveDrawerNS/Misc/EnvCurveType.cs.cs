/*
 * Names curve kinds with fixed integer values 0 through 15, one value each, with no gaps.
 */
namespace CurveDrawerNS.Misc
{
    public enum EnvCurveType
    {
        Line = 0,
        ArcByThreePoints = 1,
        ArcByTangent = 2,
        Hermite = 3,
        Nurb = 4,
        Circle = 5,
        Rectangle = 6,
        Ellipse = 7,
        FromReference = 8,
        PartialEllipse = 9,
        LineFillet = 10,
        Common = 11,
        /// <summary>
        /// Undefined is 12, not last; later kinds follow it.
        /// </summary>
        Undefined = 12,
        InscribedCurve = 13,
        SpiralByTangent = 14,
        LineFilletSpiral = 15,
    }
}
