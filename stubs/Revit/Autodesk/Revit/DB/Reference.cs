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

        private Reference(ElementId elementId, ElementId linkedElementId, GeometryObject geometryObject = null)
        {
            ElementId = elementId;
            LinkedElementId = linkedElementId;
            GeometryObject = geometryObject;
        }

        /// <summary>A reference through the link instance to the element this reference points at inside the link.</summary>
        public Reference CreateLinkReference(RevitLinkInstance revitLinkInstance) => new Reference(revitLinkInstance.Id, ElementId, GeometryObject);

        /// <summary>The reference inside the linked document of a reference through a link instance.</summary>
        public Reference CreateReferenceInLink() => new Reference(LinkedElementId, ElementId.InvalidElementId, GeometryObject);

        public string ConvertToStableRepresentation(Document document) => $"{ElementId.Value}:{GeometryIndex}";
        public ElementId ElementId { get; }

        /// <summary>What the reference points at: a face, an edge, or the element itself.</summary>
        public ElementReferenceType ElementReferenceType =>
            GeometryObject is Face ? ElementReferenceType.REFERENCE_TYPE_SURFACE
            : GeometryObject is Edge ? ElementReferenceType.REFERENCE_TYPE_LINEAR
            : ElementReferenceType.REFERENCE_TYPE_NONE;

        /// <summary>Stand-in only: the index of the referenced face in the element's first solid (-1: the element itself).</summary>
        public int GeometryIndex { get; set; } = -1;

        /// <summary>Stand-in only: the piece of geometry referenced, when the reference was made from it.</summary>
        internal GeometryObject GeometryObject { get; }

        public XYZ GlobalPoint { get; set; }

        public ElementId LinkedElementId { get; set; } = ElementId.InvalidElementId;

        /// <summary>The reference that ConvertToStableRepresentation wrote: the element's id, then the geometry's index.</summary>
        public static Reference ParseFromStableRepresentation(Document document, string representation)
        {
            var parts = representation.Split(':');
            return new Reference(new ElementId(long.Parse(parts[0])), ElementId.InvalidElementId) { GeometryIndex = parts.Length > 1 && int.TryParse(parts[1], out var index) ? index : -1 };
        }

        public UV UVPoint { get; set; }
    }
}
