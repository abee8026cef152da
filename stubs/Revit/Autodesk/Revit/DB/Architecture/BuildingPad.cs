// Stand-in for the host (Revit API): a building pad cut into a toposurface.
namespace Autodesk.Revit.DB.Architecture
{
    public class BuildingPad : Element
    {
        /// <summary>The topography surface the pad cuts into.</summary>
        public ElementId HostId { get; set; } = ElementId.InvalidElementId;

        /// <summary>The surface the pad makes of its own; the stand-in's pads make none.</summary>
        public ElementId AssociatedTopographySurfaceId { get; set; } = ElementId.InvalidElementId;
    }
}
