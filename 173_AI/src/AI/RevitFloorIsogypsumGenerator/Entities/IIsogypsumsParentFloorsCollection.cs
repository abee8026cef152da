using System.Collections.Generic;
#if REVIT2021
using Autodesk.Revit.DB;
#else
using Autodesk.Revit.DB;
#endif

namespace AI.RevitFloorIsogypsumGenerator.Entities
{
    /// <summary>Коллекция перекрытий с параметрами генерации</summary>
    public interface IIsogypsumsParentFloorsCollection : IEnumerable<ElementId>
    {
        /// <summary>Получить шаг конкретного перекрытия из коллекции</summary>
        double this[ElementId floorId] { get; }

        /// <summary>Проверить принадлежность перекрытия коллекции</summary>
        bool Contains(ElementId floorId);

        /// <summary>Получить тип линии конкретного перекрытия из коллекции</summary>
        ElementId GetLineStyle(ElementId floorId);

        /// <summary>Получить имя плоскости за основу для конкретного перекрытия из коллекции</summary>
        string GetElevationBase(ElementId floorId);
    }
}
