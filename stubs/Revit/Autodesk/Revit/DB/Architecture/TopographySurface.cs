// Stand-in for the host (Revit API): a topography surface (the older terrain element), held as its triangle mesh; a site subregion is one too.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Architecture
{
    public class TopographySurface : Element
    {
        private SiteSubRegion _subRegion;

        /// <summary>Stand-in only: the edit scope that has this surface open for point edits, if any.</summary>
        internal TopographyEditScope EditScope { get; set; }

        public SiteSubRegion AsSiteSubRegion() => _subRegion;

        public static TopographySurface Create(Document document, IList<XYZ> points, IList<PolymeshFacet> facets)
        {
            var surface = document.AddElement(new TopographySurface());
            surface.Geometry.Add(new Mesh(points, facets.Select(f => new[] { f.V1, f.V2, f.V3 }).ToList()));
            return surface;
        }

        /// <summary>Takes the points off the surface with the triangles that use them; only inside an edit scope of the surface.</summary>
        public void DeletePoints(IList<XYZ> points)
        {
            if (EditScope == null || !EditScope.IsActive)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The surface is not in an edit scope.");
            var mesh = Geometry.OfType<Mesh>().First();
            var kept = mesh.Vertices.Where(v => !points.Any(p => p.IsAlmostEqualTo(v))).ToList();
            var triangles = Enumerable.Range(0, mesh.NumTriangles).Select(mesh.get_Triangle)
                .Where(t => Enumerable.Range(0, 3).All(i => kept.Contains(t.get_Vertex(i))))
                .Select(t => Enumerable.Range(0, 3).Select(i => kept.IndexOf(t.get_Vertex(i))).ToArray()).ToList();
            Geometry.Clear();
            Geometry.Add(new Mesh(kept, triangles));
        }

        /// <summary>The points on the outline of the surface: the ends of the triangle edges that only one triangle has.</summary>
        public IList<XYZ> GetBoundaryPoints()
        {
            var mesh = Geometry.OfType<Mesh>().FirstOrDefault();
            if (mesh == null)
                return new List<XYZ>();
            var edges = Enumerable.Range(0, mesh.NumTriangles).Select(mesh.get_Triangle)
                .SelectMany(t => Enumerable.Range(0, 3).Select(i => (a: System.Math.Min(t.get_Index(i), t.get_Index((i + 1) % 3)), b: System.Math.Max(t.get_Index(i), t.get_Index((i + 1) % 3)))))
                .GroupBy(e => e).Where(g => g.Count() == 1).Select(g => g.Key);
            return edges.SelectMany(e => new[] { e.a, e.b }).Distinct().OrderBy(i => i).Select(i => mesh.Vertices[(int)i]).ToList();
        }

        /// <summary>The points of the surface that are not on its outline.</summary>
        public IList<XYZ> GetInteriorPoints()
        {
            var boundary = GetBoundaryPoints();
            return GetPoints().Where(p => !boundary.Contains(p)).ToList();
        }

        public IList<XYZ> GetPoints() => Geometry.OfType<Mesh>().SelectMany(m => m.Vertices).ToList();

        public bool IsSiteSubRegion => _subRegion != null;

        public ElementId MaterialId { get; set; } = ElementId.InvalidElementId;

        /// <summary>Stand-in only: makes the surface the element of a subregion.</summary>
        internal void SetSubRegion(SiteSubRegion subRegion) => _subRegion = subRegion;
    }
}
