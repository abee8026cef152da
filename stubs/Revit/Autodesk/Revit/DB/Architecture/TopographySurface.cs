// Stand-in for the host (Revit API): a topography surface (the older terrain element), held as its triangle mesh.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Architecture
{
    public class TopographySurface : Element
    {
        /// <summary>From points alone: the host triangulates them; the stand-in keeps them as the mesh's vertices, with no triangles.</summary>
        public static TopographySurface Create(Document document, IList<XYZ> points) => Create(document, points, new List<PolymeshFacet>());

        public static TopographySurface Create(Document document, IList<XYZ> points, IList<PolymeshFacet> facets)
        {
            var surface = document.AddElement(new TopographySurface());
            surface.Geometry.Add(new Mesh(points, facets.Select(f => new[] { f.V1, f.V2, f.V3 }).ToList()));
            return surface;
        }

        public IList<XYZ> GetPoints() => Geometry.OfType<Mesh>().SelectMany(m => m.Vertices).ToList();
    }
}
