/*
 * Seven spiral kinds, with implicit values from Clothoid = 0 to Biquadratic = 6.
 */
namespace InsertCivilData.TransitionCreationFactoryNS
{
    public enum SpiralType
    {
        Clothoid,
        Bloss,
        CubicParabola,
        Sinusoid,
        SineHalfWave,
        JapaneseCubic,
        Biquadratic
    }
}
