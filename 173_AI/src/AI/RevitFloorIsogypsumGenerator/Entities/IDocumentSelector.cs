using System.Collections.Generic;
#if REVIT2021
using Autodesk.Revit.DB;
#else
using Autodesk.Revit.DB;
#endif

namespace AI.RevitFloorIsogypsumGenerator.Entities
{
    /// <summary>Выборка элементов из документа</summary>
    public interface IDocumentSelector
    {
        /// <summary>Выбрать перекрытия</summary>
        IReadOnlyCollection<HostObject> SelectFloors();

        /// <summary>Получить выбранные перекрытия</summary>
        IReadOnlyCollection<HostObject> GetSelectedFloors();

        /// <summary>Получить выбранные перекрытия</summary>
        IEnumerable<Reference> GetPreSelectedFloors();

        IEnumerable<HostObject> GetSelectedFloorsWithIsogypsums();

        /// <summary>Выбрать перекрытия с созданными по ним изогипсами</summary>
        IEnumerable<HostObject> SelectFloorsWithIsogypsums();
    }
}
