/*
 * Holds the points-selection tool's remembered elevation type and the elevation amount to add,
 * both settable. GetDefault gives FROM_NUMBER with zero added elevation.
 */
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.PointsSelection
{
    internal class PointsSelectionInitialSettings
    {
        public ElevationType ElevationType { get; set; }

        public double AddElevationValue { get; set; }

        public PointsSelectionInitialSettings(ElevationType elevationType, double addElevationValue)
        {
            ElevationType = elevationType;
            AddElevationValue = addElevationValue;
        }

        public static PointsSelectionInitialSettings GetDefault()
        {
            return new PointsSelectionInitialSettings(ElevationType.FROM_NUMBER, 0);
        }
    }
}
