/*
 * Holds the slope-path tool's remembered start-point option and elevation type. Both properties
 * are get-only, so recording a changed choice means building a new instance. GetDefault returns
 * CLOCKWISE with FROM_NUMBER.
 */
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.SlopePath
{
    internal class SlopePathInitialSettings
    {
        public SlopePathFromPointOption SlopePathFromPointOption { get; }
        public ElevationType ElevationType { get; }

        public SlopePathInitialSettings(SlopePathFromPointOption slopePathFromPointOption, ElevationType elevationType)
        {
            SlopePathFromPointOption = slopePathFromPointOption;
            ElevationType = elevationType;
        }

        public static SlopePathInitialSettings GetDefault()
        {
            return new SlopePathInitialSettings(SlopePathFromPointOption.CLOCKWISE, ElevationType.FROM_NUMBER);
        }
    }
}
