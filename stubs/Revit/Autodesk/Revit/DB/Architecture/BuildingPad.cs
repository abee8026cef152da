// Stand-in for the host (Revit API): a building pad cut into a toposurface, held as its boundary loops.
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

        private List<CurveLoop> _boundary = new List<CurveLoop>();

        public IList<CurveLoop> GetBoundary() => _boundary.ToList();

        public static BuildingPad Create(Document document, ElementId typeId, ElementId levelId, IList<CurveLoop> curveLoops)
        {
            if (!document.IsModifiable)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document is not in a transaction.");
            return document.AddElement(new BuildingPad { TypeId = typeId, LevelId = levelId, _boundary = curveLoops.ToList() });
        }
    }
}
