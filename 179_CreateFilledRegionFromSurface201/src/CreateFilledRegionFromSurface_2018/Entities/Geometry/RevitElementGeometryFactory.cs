/*
 * Extracts the solids from an element's geometry. By default it asks Revit to compute references,
 * so the faces of the returned solids carry references that RevitFloor can match against the
 * floor's top faces.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace CreateFilledRegionFromSurface_2018.Entities.Geometry
{
    public partial class RevitElementGeometryFactory : IElementGeometryFactory
    {
        public IEnumerable<Solid> GetSolidGeometry(Element element)
        {
            return GetSolidGeometry(element, new Options() {ComputeReferences = true});
        }

        public IEnumerable<Solid> GetSolidGeometry(Element element, Options options)
        {
            var geometryElement = element.get_Geometry(options);
            return ToSolids(geometryElement);
        }

        private static IEnumerable<Solid> ToSolids(IEnumerable<GeometryObject> geometryObjects)
        {
            // Only solids found directly in the geometry element are kept, and a solid with no
            // faces or no edges is skipped; other objects such as instances or curves are dropped,
            // not expanded.
            return from geometryObject in geometryObjects
                let solid = geometryObject as Solid
                where ((solid != null) && (solid.Faces.Size > 0) && (solid.Edges.Size > 0))
                select solid
                into solid
                select solid;
        }
    }
}
