namespace InsertCivilData
{
    /// <summary>
    /// The spiral manager's names: the spiral kinds are the LandXML spiType values (the ones 097's
    /// export writes and 059's Constants reads), and the message of a parabola that cannot be built.
    /// </summary>
    internal static class Strings
    {
        public const string Clothoid = "clothoid";
        public const string Bloss = "bloss";
        public const string Cubic_Parabola_Spiral = "cubicParabola";
        public const string Sinusoidal_Spiral = "sinusoid";
        public const string Sine_Half_Wave_Spiral = "sineHalfWave";
        public const string JapaneseCubicSpiral = "japaneseCubic";
        public const string Biquadratic_Spiral = "biquadratic";
        public const string Parabola_Is_Invalid = "Parabola is invalid";
    }
}
