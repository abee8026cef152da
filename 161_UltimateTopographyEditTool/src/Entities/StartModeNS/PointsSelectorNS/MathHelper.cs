namespace UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS
{
    /// <summary>
    /// The difference under which the point selector takes two elevations as equal.
    /// </summary>
    internal static class MathHelper
    {
        public const double Tolerance = 1e-9;
    }
}
