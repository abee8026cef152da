/*
 * Immutable holder for the add-points tool's starting elevations, absolute and relative, together
 * with the type that says which of them applies.
 */
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.AddPoints
{
    internal class AddPointsInitialSettings
    {
        public AddPointsInitialSettings(double absoluteElevation, double relativeElevation, ElevationType elevationType)
        {
            AbsoluteElevation = absoluteElevation;
            RelativeElevation = relativeElevation;
            ElevationType = elevationType;
        }

        public double AbsoluteElevation { get; }
        public double RelativeElevation { get; }
        public ElevationType ElevationType { get; }

        /// <summary>
        /// Defaults to the absolute elevation type with both elevations at zero; these values are
        /// returned whenever the document holds no valid stored settings.
        /// </summary>
        public static AddPointsInitialSettings GetDefault()
        {
            return new AddPointsInitialSettings(
                0,
                0,
                ElevationType.Absolute);
        }
    }
}
