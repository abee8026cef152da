/*
 * Holds two compile-time tolerance constants for geometry work, one for elevation comparisons and
 * one for building curve loops.
 */
namespace PasteRailing.Settings
{
    internal static class GeometrySettings
    {
        /// <summary>
        /// 海拔公差
        /// </summary>
        public const double ElevationTolerance = 5.0;

        /// <summary>
        /// MakeCurveloop时的公差
        /// </summary>
        public const double ToleranceMakeCurveloop = 0.001;

    }
}
