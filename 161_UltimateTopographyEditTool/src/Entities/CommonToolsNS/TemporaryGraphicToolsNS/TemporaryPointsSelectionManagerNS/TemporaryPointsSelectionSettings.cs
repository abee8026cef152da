using System;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointsSelectionManagerNS
{
    /// <summary>
    /// Settings bag with no defaults: ActivateHooks starts false, so hook checks stay off unless
    /// set, and TopoFilter stays null until a caller assigns one.
    /// </summary>
    internal class TemporaryPointsSelectionSettings
    {
        /// <summary>
        /// Получает или задает флаг, указывающий, будут ли производиться проверки, связанный с хуками
        /// </summary>
        public bool ActivateHooks { get; set; }

        /// <summary>
        /// Получает или задает фильтр, осуществляющий отбор точек
        /// </summary>
        public Func<TemporaryGraphicTopoPoint, bool> TopoFilter { get; set; }
    }
}
