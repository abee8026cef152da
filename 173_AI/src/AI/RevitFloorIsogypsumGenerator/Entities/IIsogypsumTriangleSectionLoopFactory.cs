using System.Collections.Generic;
using AI.RevitFloorIsogypsumGenerator.Entities.Isogypsums;
#if REVIT2021
using Autodesk.Revit.DB;
#else
using Autodesk.Revit.DB;
#endif

namespace AI.RevitFloorIsogypsumGenerator.Entities
{
    /// <summary>
    ///     Изготовитель циклов изогипс на треугольнике
    /// </summary>
    public interface IIsogypsumTriangleSectionLoopFactory
    {
        /// <summary>
        ///     Создать циклы изогипс
        /// </summary>
        IEnumerable<IsogypsumTriangleSectionLoop> Create(IEnumerable<IsogypsumTriangleSection> sections);

        IEnumerable<IsogypsumTriangleSectionLoop> Create(IEnumerable<IsogypsumTriangleSectionLoop> loops,
            double tolerance);
    }
}
