/*
 * Kinds of spiral curve, numbered from zero, plus one extra value.
 */
namespace CurveDrawerNS.Misc;

public enum AssociatedSpiralType
{
    /// <summary>
    /// At -1, Various lies outside the zero-based range of concrete kinds.
    /// </summary>
    Various = -1,
    Clothoid = 0,
    Bloss = 1,
    CubicParabola = 2,
    Sinusoid = 3,
    SineHalfWave = 4,
    JapaneseCubic = 5,
    Biquadratic = 6,
    Arc = 7
}
