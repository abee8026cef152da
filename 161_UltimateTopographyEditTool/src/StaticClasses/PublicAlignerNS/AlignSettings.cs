using Autodesk.Revit.DB;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;

namespace UltimateTopographyEditTool.StaticClasses.PublicAlignerNS
{
    using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS; // here, not above: other parts hold global types of the same names

    /// <summary>
    /// Настройки для выравнивания базовых топографических поверхностей по другому элементу.
    /// </summary>
    public class AlignSettings
    {
        #region Свойства

        /// <summary>
        /// Смещение (в футах).        
        /// </summary>
        public double Offset { get; }

        /// <summary>
        /// Добавить значение высотной отметки (<see cref="Level.Elevation"/>) активного уровня в качестве смещения.
        /// </summary>
        /// <remarks>
        /// Смещение <see cref="Offset"/> суммируется с высотной отметкой уровня.
        /// </remarks>
        public bool AddHeightOffset { get; }

        /// <summary>
        /// Перестраивать ли форму топографических поверхностей при выравнивании (т.е. при уже заданных данных и при нулевом смещении <see cref="Offset"/>
        /// и нулевом значении высотной отметки (<see cref="Level.Elevation"/>) уровня, ведь смещение <see cref="Offset"/> суммируется с высотной отметкой уровня). 
        /// </summary>
        public bool ResetShape { get; }

        /// <summary>
        /// Наименование прогресс-бара.
        /// </summary>
        public string ProgressBarTitle { get; set; }

        #endregion

        #region Конструкторы

        /// <summary>
        /// Конструктор типа <see cref="AlignSettings"/>.
        /// </summary>
        /// <param name="offset">Смещение <see cref="Offset"/>.</param>
        /// <param name="addHeightOffset">См. <see cref="AddHeightOffset"/>.</param>
        /// <param name="resetShape">См. <see cref="ResetShape"/>.</param>   
        public AlignSettings(double offset, bool addHeightOffset, bool resetShape)
        {
            // Offset, AddHeightOffset and ResetShape are fixed at construction; only
            // ProgressBarTitle can be changed later.
            Offset = offset;
            AddHeightOffset = addHeightOffset;
            ResetShape = resetShape;
            // The title is resolved from the container here, so the multilanguage manager must be
            // registered before any AlignSettings is created, including through GetDefault.
            ProgressBarTitle = IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey.ProgressBarElementAligningTitleStringKey);
        }

        #endregion

        #region Методы

        /// <summary>
        /// Получить выравнивание по умолчанию.
        /// </summary>
        /// <returns>Настройки выравнивания по умолчанию.</returns>
        public static AlignSettings GetDefault()
        {
            // The default uses no extra offset, so surfaces align to the active level's elevation
            // only, and their shape is always rebuilt.
            return new AlignSettings(0.0, addHeightOffset: true, resetShape: true);
        }

        #endregion
    }
}
