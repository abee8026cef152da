/*
 * Names spiral kinds with fixed integer values; only Various is negative, at -1.
 */
namespace CurveDrawerNS.Misc
{
    public enum AssociatedSpiralType
    {
        Various = -1,
        Clothoid = 0,
        Bloss = 1,
        CubicParabola = 2,
        Sinusoid = 3,
        SineHalfWave = 4,
        JapaneseCubic = 5,
        Biquadratic = 6,
        Arc = 7,
    }
}
