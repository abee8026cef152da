/*
 * Turns a picked reference into geometry objects in host coordinates. For a link instance it maps
 * the reference into the linked document and applies the link's total transform, while elements in
 * the host document use the identity transform. Meshes go to a separate overload, and other
 * objects pass through as single-item lists. IsValidGeometry asks directShape whether one object
 * alone forms a valid shape.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

partial class GeometryExtractor : ContourShapeBase
{
    private IList<GeometryObject> ToSolids(GeometryObject geometryObject)
    {
          if (geometryObject is Mesh mesh)
        {
            return ToSolids(mesh);
        }
          return new List<GeometryObject>{geometryObject};
    }

    private IList<GeometryObject> ToSolids(Document document, Reference reference)
    {
        var element = document.GetElement(reference);
        if (element is RevitLinkInstance revitLinkInstance )
        {
            // A host-side reference to linked geometry must be converted before the linked
            // document can resolve it.
            var sharedReference = reference.CreateReferenceInLink();
            var sharedElement = revitLinkInstance.GetLinkDocument().GetElement(sharedReference);
            var transform = revitLinkInstance.GetTotalTransform();
            return ToSolids(sharedElement, transform);
        }

        return ToSolids(element, Transform.Identity);
       
    }
      private IList<GeometryObject> ToSolids(Element element, Transform transform)
    {
        var options = new Options();
        return element.get_Geometry(options).GetTransformed(transform).ToList();
    }

    private bool IsValidGeometry(GeometryObject geometryObject)
    {
        return directShape.IsValidShape(new List<GeometryObject> {geometryObject});
    }
}
