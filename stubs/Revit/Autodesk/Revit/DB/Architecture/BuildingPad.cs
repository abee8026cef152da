// Stand-in for the host (Revit API): a building pad cut into a toposurface.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Architecture
{
    public class BuildingPad : Element
    {
        /// <summary>The topography surface the pad cuts into.</summary>
        public ElementId HostId { get; set; } = ElementId.InvalidElementId;

        /// <summary>The surface the pad makes of its own; the stand-in's pads make none.</summary>
        public ElementId AssociatedTopographySurfaceId { get; set; } = ElementId.InvalidElementId;

        private IList<CurveLoop> _boundary = new List<CurveLoop>();

        /// <summary>A new pad of the given type on the level, bounded by the loops (kept as copies).</summary>
        public static BuildingPad Create(Document document, ElementId buildingPadTypeId, ElementId levelId, IList<CurveLoop> curveLoops)
        {
            var pad = document.AddElement(new BuildingPad());
            pad.TypeId = buildingPadTypeId;
            pad.LevelId = levelId;
            pad._boundary = curveLoops.Select(CurveLoop.CreateViaCopy).ToList();
            return pad;
        }

        /// <summary>The pad's boundary loops, as copies.</summary>
        public IList<CurveLoop> GetBoundary() => _boundary.Select(CurveLoop.CreateViaCopy).ToList();
    }
}
