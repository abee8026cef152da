/*
 * Pairs a Revit GeometryElement with a string reference and an optional current host element, all
 * settable after construction.
 */
using Autodesk.Revit.DB;

namespace DisperseElementsNew.Common
{
    public class GeometryElementWithReference
    {
        public GeometryElementWithReference(GeometryElement geometryElement, string reference)
        {
            GeometryElement = geometryElement;
            Reference = reference;
        }

        public GeometryElement GeometryElement { get; set; }
        public string Reference { get; set; }
        public Element CurrentHost { get; set; }
    }
}
