namespace UltimateTopographyEditTool
{
    /// <summary>
    /// One millimetre in feet (the internal unit): the surface-from-edge tool takes curve ends and
    /// points this near as joined.
    /// </summary>
    internal static class UnitHelper
    {
        public const double FromMm = 1.0 / 304.8;
    }
}
