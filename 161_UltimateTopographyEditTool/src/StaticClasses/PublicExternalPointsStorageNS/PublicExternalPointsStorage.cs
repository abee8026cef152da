using System.Collections.Generic;

using Autodesk.Revit.DB;

using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Entities.StoragesNS.ExternalPointsStorageNS;

namespace UltimateTopographyEditTool.StaticClasses.PublicExternalPointsStorageNS
{
    /// <summary>
    /// Класс, устанавливающий связь между <see cref="Toposolid"/> и точками <see cref="ToposolidPoint"/>.
    /// Структура ипользуется так как невозможно задать связь между ними штатным API!
    /// </summary>    
    public static class PublicExternalPointsStorage
    {
        #region Методы

        /// <summary>
        /// Задать связанные точки для тестов.
        /// </summary>
        /// <param name="element">Элемент <see cref="Toposolid"/>.</param>
        /// <param name="points">Точки.</param>
        public static void SavePoints(Element element, IList<XYZ> points)
        {
            // The given points are stored as the second list only; the first and third lists are
            // always passed empty, so these calls set no data there.
            IoCContainer.ResolveMain<IExternalPointsStorage>().Set(element, new List<XYZ>(), points, new List<XYZ>());
        }


        #endregion
    }
}
