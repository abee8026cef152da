namespace UltimateTopographyEditTool
{
    /// <summary>
    /// The elevation at which the split line tool activates its work plane, as the points adder
    /// and the point selector activate it (0).
    /// </summary>
    internal static class SelectSketchPlaneMode
    {
        public const double SketchPlaneBeingActive = 0;
    }
}
