// Stand-in for the host (Revit API): a reference to an element (or to a piece of its geometry).
namespace Autodesk.Revit.DB
{
    public class Reference
    {
        public Reference(Element element)
        {
            ElementId = element.Id;
        }

        /// <summary>Stand-in only: a reference to a piece of the element's geometry.</summary>
        public Reference(Element element, GeometryObject geometryObject) : this(element)
        {
            GeometryObject = geometryObject;
        }

        public ElementId ElementId { get; }

        internal GeometryObject GeometryObject { get; }

        public XYZ GlobalPoint { get; set; }

        public ElementId LinkedElementId { get; set; } = ElementId.InvalidElementId;

        public UV UVPoint { get; set; }
    }
}
