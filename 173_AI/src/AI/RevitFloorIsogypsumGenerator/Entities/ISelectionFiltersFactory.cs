#if REVIT2021
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;
#else
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;
#endif

namespace AI.RevitFloorIsogypsumGenerator.Entities
{
    /// <summary>Фабрика фильтров выбора объектов в документе</summary>
    public interface ISelectionFiltersFactory
    {
        /// <summary>Создать фильтр выбора существующих перекрытий</summary>
        ISelectionFilter CreateFloorsSelectionFilter();

        /// <summary>Создать фильтр выбора перекрытий и крыш</summary>
        ISelectionFilter CreateFloorOrRoofSelectionFilter();

        /// <summary>
        ///     Фильтр выбора перекрытий с изогипсами
        /// </summary>
        ISelectionFilter CreateFloorsWithGypsumsSelectionFilter(Document document);
    }
}
