// Stand-in for the host (Revit API): a railing, held as an element, with the element that hosts it.
namespace Autodesk.Revit.DB.Architecture
{
    public class Railing : Element
    {
        public ElementId HostId { get; set; } = ElementId.InvalidElementId;
    }
}
