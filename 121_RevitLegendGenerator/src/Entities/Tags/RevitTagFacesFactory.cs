/*
 * Gathers the planar faces of a legend component's solids; these are the faces that receive
 * material tags. Solids come from the element geometry factory, and the faces of every solid are
 * flattened into one list.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RevitLegendGenerator.Entities.Geometry;

namespace RevitLegendGenerator.Entities.Tags
{
    public class RevitTagFacesFactory : ITagFacesFactory
    {
        private readonly IElementGeometryFactory elementGeometryFactory;

        public RevitTagFacesFactory(IElementGeometryFactory elementGeometryFactory)
        {
            this.elementGeometryFactory = elementGeometryFactory;
        }

        public IReadOnlyList<PlanarFace> FindLegendComponentTagFaces(Element legendComponent)
        {
            // The as-cast turns curved and other non-planar faces into null, and the Where filter
            // drops them, because the placement code needs PlanarFace.
            return elementGeometryFactory.GetSolidGeometry(legendComponent)
                .SelectMany(s => s.Faces.Cast<Face>().Select(f => f as PlanarFace))
                .Where(f => f != null)
                .ToList();
        }
    }
}
