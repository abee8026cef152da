/*
 * Holds the add-points tool's starting absolute and relative elevations plus the ElevationType
 * that picks between them; AddPointsInitialSettingsManager passes instances to and from its
 * storage class.
 */
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.AddPoints
{
    using UltimateTopographyEditTool.Common.EnumsNS; // here, not above: other parts hold global types of the same names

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
        /// Defaults put both elevations at 0 with ElevationType.Absolute.
        /// </summary>
        public static AddPointsInitialSettings GetDefault()
        {
            double absoluteElevation = 0;
            double relativeElevation = 0;
            ElevationType elevationType = ElevationType.Absolute;
            return new AddPointsInitialSettings(absoluteElevation, relativeElevation, elevationType);
        }
    }
}
