using Autodesk.Revit.DB;
using InsertCivilData.Entities.MainViewItemNS;
using System.Collections.Generic;
using System.Linq;

namespace InsertCivilData.Entities.CivilElements.RoadwayNS
{
    /// <summary>
    /// One chain of equal cross-sections along an alignment, station after station (see the
    /// cross-section sorters): a closed chain is lofted into a solid with its cross-section's
    /// material, an open one into topography.
    /// </summary>
    internal class RoadwayPart
    {
        public RoadwayPart(IList<RoadwayCrossSection> crossSections)
        {
            CurveLoops = crossSections.Select(s => s.CurveLoop).Where(x => x != null).ToList();
            IsClosed = crossSections.FirstOrDefault()?.IsClosed ?? false;
            CrossSectionWithMaterial = crossSections.Select(s => s.CrossSectionWithMaterial).FirstOrDefault(x => x != null);
        }

        public IList<CurveLoop> CurveLoops { get; }
        public bool IsClosed { get; }
        public CrossSectionElement CrossSectionWithMaterial { get; }
    }
}
