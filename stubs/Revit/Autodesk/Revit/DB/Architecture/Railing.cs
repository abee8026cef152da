// Stand-in for the host (Revit API): a railing, maybe hosted by a floor or toposolid.

namespace Autodesk.Revit.DB.Architecture
{
    public class Railing : Element
    {
        public ElementId HostId { get; set; } = ElementId.InvalidElementId;
    }
}
