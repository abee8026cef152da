namespace BralaVik.Common
{
    /// <summary>
    /// The curvature law of a transition spiral.
    /// </summary>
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
