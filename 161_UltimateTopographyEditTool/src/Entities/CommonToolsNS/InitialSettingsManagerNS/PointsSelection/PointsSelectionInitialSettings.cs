using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.PointsSelection
{
    using UltimateTopographyEditTool.Common.EnumsNS; // here, not above: other parts hold global types of the same names

    /// <summary>
    /// Содержит начальные настройки для режима сбора точек
    /// </summary>
    internal class PointsSelectionInitialSettings
    {
        /// <summary>
        /// The setters allow the options to be changed in place after loading.
        /// </summary>
        public ElevationType ElevationType { get; set; }
        public double AddElevationValue { get; set; }

        public PointsSelectionInitialSettings(ElevationType elevationType, double addElevationValue)
        {
            ElevationType = elevationType;
            AddElevationValue = addElevationValue;
        }

        /// <summary>
        /// Starts at absolute height with nothing added to the elevation.
        /// </summary>
        public static PointsSelectionInitialSettings GetDefault()
        {
            return new PointsSelectionInitialSettings(ElevationType.AbsoluteHight, 0.0);
        }
    }
}
