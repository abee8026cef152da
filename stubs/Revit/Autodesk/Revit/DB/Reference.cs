// Stand-in for the host (Revit API): a reference to an element (or to a piece of its geometry).
namespace Autodesk.Revit.DB
{
    public class Reference
    {
        public Reference(Element element)
        {
            ElementId = element.Id;
        }

        public ElementId ElementId { get; }

        /// <summary>Stand-in only: the index of the referenced face in the element's first solid (-1: the element itself).</summary>
        public int GeometryIndex { get; set; } = -1;
        public XYZ GlobalPoint { get; set; }

        public ElementId LinkedElementId { get; set; } = ElementId.InvalidElementId;

        public UV UVPoint { get; set; }
    }
}
