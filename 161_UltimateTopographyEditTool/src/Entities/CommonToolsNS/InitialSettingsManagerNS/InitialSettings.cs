using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.AddLine;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.AddPoints;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.FromEdge;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.FromFace;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.PointsSelection;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.SlopePath;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.SplitLine;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS
{
    /// <summary>
    /// Класс настроек
    /// </summary>
    internal class InitialSettings
    {
        /// <summary>
        /// Настройки для кривой уклона
        /// </summary>
        public SlopePathInitialSettings SlopePathInitialSettings { get; set; }
        /// <summary>
        /// Настройки для добавления точек
        /// </summary>
        public AddPointsInitialSettings AddPointsInitialSettings { get; set; }
        /// <summary>
        /// Настройки в режиме есбора точек
        /// </summary>
        public PointsSelectionInitialSettings PointsSelectionInitialSettings { get; set; }
        /// <summary>
        /// Настройки в режиме добавления по направленной линии
        /// </summary>
        public AddLineInitialSettings AddLineInitialSettings { get; set; }
        /// <summary>
        /// Настройки в режиме добавления по рёбрам
        /// </summary>
        public FromEdgeInitialSettings FromEdgeInitialSettings { get; set; }
        /// <summary>
        /// Настройки в рижиме добавления по граням
        /// </summary>
        public FromFaceInitialSettings FromFaceInitialSettings { get; set; }
        /// <summary>
        /// Настройки для инструмента "Разрезать тополинии"
        /// </summary>
        public SplitLineInitialSettings SplitLineInitialSettings { get; set; }
    }
}
