using System.Collections.Generic;
#if REVIT2021
using Autodesk.Revit.DB;
#else
using Autodesk.Revit.DB;
#endif

namespace AI.RevitFloorIsogypsumGenerator.Entities
{
    public interface ITerraceSourceFloor
    {
        /// <summary>Идентификатор перекрытия</summary>
        ElementId Id { get; }

        /// <summary>Обрезать границы, с учётом изогипс, принадлежащих верхнему и нижнему перекрытиям</summary>
        IEnumerable<CurveLoop> CloseWithFloorBoundaries(
            IReadOnlyCollection<CurveLoop> planeIsogypsums,
            IReadOnlyCollection<CurveLoop> upperIsogypsums,
            IEnumerable<CurveLoop> lowerIsogypsums);
    }
}
