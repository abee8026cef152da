using System.Collections.Generic;
#if REVIT2021
using Autodesk.Revit.DB;
#else
using Autodesk.Revit.DB;
#endif

namespace AI.RevitFloorIsogypsumGenerator.Entities
{
    /// <summary>Сборщик созданных изогипс</summary>
    public interface IIsogypsumsCollector
    {
        /// <summary>Найти все изогипсы в документе</summary>
        IList<ElementId> FindIsogypsums(Document document);

        /// <summary>Найти все изогипсы в документе, принадлежащие конкретным перекрытиям</summary>
        IList<ElementId> FindIsogypsums(Document document, IEnumerable<HostObject> floors);

        /// <summary>Найти изогипсы, чьи перекрытия, которым они принадлежали, были удалены</summary>
        IList<ElementId> FindOrphanedIsogypsums(Document document);

        /// <summary>Найти все перекрытия в документе, на которых существуют изогипсы</summary>
        IIsogypsumsParentFloorsCollection FindIsogypsumsParentFloors(Document document);
    }
}
