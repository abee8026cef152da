using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.SlopePath
{
    using UltimateTopographyEditTool.Common.EnumsNS; // here, not above: other parts hold global types of the same names

    /// <summary>
    /// Содержит начальные настройки для кривой уклона
    /// </summary>
    internal class SlopePathInitialSettings
    {
        /// <summary>
        /// Both properties are read-only, so changing an option means building a new object.
        /// </summary>
        public SlopePathFromPointOption SlopePathFromPointOption { get; }
        public ElevationType ElevationType { get; }

        public SlopePathInitialSettings(SlopePathFromPointOption slopePathFromPointOption, ElevationType elevationType)
        {
            SlopePathFromPointOption = slopePathFromPointOption;
            ElevationType = elevationType;
        }

        /// <summary>
        /// Used when the project holds no stored slope path options.
        /// </summary>
        public static SlopePathInitialSettings GetDefault()
        {
            return new SlopePathInitialSettings(SlopePathFromPointOption.PointsArray, ElevationType.AbsoluteHight);
        }
    }
}
