// Stand-in for the host (Revit API): a topography surface (the older terrain element), held as its triangle mesh; its points change only in an edit scope; a site subregion is one too.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Architecture
{
    public class TopographySurface : Element
    {
        private SiteSubRegion _subRegion;

        public SiteSubRegion AsSiteSubRegion() => _subRegion;

        /// <summary>Each new point splits the triangle that holds it in plan; a point outside all triangles joins the points only.
        /// Refused outside an active edit scope or transaction, and for a point the surface has or that is given twice.</summary>
        public void AddPoints(IList<XYZ> points)
        {
            if (!IsInEditScope)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The topography surface is not in an edit scope.");
            if (!Document.IsModifiable)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document is not in a transaction.");
            var mesh = Geometry.OfType<Mesh>().First();
            var vertices = mesh.Vertices.ToList();
            var triangles = Enumerable.Range(0, mesh.NumTriangles).Select(i => mesh.get_Triangle(i)).Select(t => new[] { (int)t.get_Index(0), (int)t.get_Index(1), (int)t.get_Index(2) }).ToList();
            foreach (var point in points)
            {
                if (vertices.Any(v => v.IsAlmostEqualTo(point)))
                    throw new Autodesk.Revit.Exceptions.ArgumentException("The points repeat a point of the surface.");
                vertices.Add(point);
                int added = vertices.Count - 1;
                var holder = triangles.FirstOrDefault(t => InPlan(point, vertices[t[0]], vertices[t[1]], vertices[t[2]]));
                if (holder == null)
                    continue;
                triangles.Remove(holder);
                triangles.Add(new[] { holder[0], holder[1], added });
                triangles.Add(new[] { holder[1], holder[2], added });
                triangles.Add(new[] { holder[2], holder[0], added });
            }
            Geometry.Remove(mesh);
            Geometry.Add(new Mesh(vertices, triangles));
        }
        /// <summary>From points alone: the host triangulates them; the stand-in keeps them as the mesh's vertices, with no triangles.</summary>
        public static TopographySurface Create(Document document, IList<XYZ> points) => Create(document, points, new List<PolymeshFacet>());

        public static TopographySurface Create(Document document, IList<XYZ> points, IList<PolymeshFacet> facets)
        {
            var surface = document.AddElement(new TopographySurface());
            surface.Geometry.Add(new Mesh(points, facets.Select(f => new[] { f.V1, f.V2, f.V3 }).ToList()));
            return surface;
        }

        /// <summary>Takes the points off the surface with the triangles that use them; only inside an edit scope of the surface.</summary>
        public void DeletePoints(IList<XYZ> points)
        {
            if (!IsInEditScope)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The surface is not in an edit scope.");
            var mesh = Geometry.OfType<Mesh>().First();
            var kept = mesh.Vertices.Where(v => !points.Any(p => p.IsAlmostEqualTo(v))).ToList();
            var triangles = Enumerable.Range(0, mesh.NumTriangles).Select(mesh.get_Triangle)
                .Where(t => Enumerable.Range(0, 3).All(i => kept.Contains(t.get_Vertex(i))))
                .Select(t => Enumerable.Range(0, 3).Select(i => kept.IndexOf(t.get_Vertex(i))).ToArray()).ToList();
            Geometry.Clear();
            Geometry.Add(new Mesh(kept, triangles));
        }

        /// <summary>Sets the elevation of the surface's point at the given place; only inside an edit scope of the surface.</summary>
        public void ChangePointElevation(XYZ point, double elevation) =>
            MoveVertices(v => v.IsAlmostEqualTo(point), v => new XYZ(v.X, v.Y, elevation));

        /// <summary>Moves the surface's points at the given places by the vector; only inside an edit scope of the surface.</summary>
        public void MovePoints(IList<XYZ> points, XYZ moveVector) =>
            MoveVertices(v => points.Any(p => p.IsAlmostEqualTo(v)), v => v + moveVector);

        private void MoveVertices(System.Func<XYZ, bool> which, System.Func<XYZ, XYZ> move)
        {
            if (!IsInEditScope)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The surface is not in an edit scope.");
            var mesh = Geometry.OfType<Mesh>().First();
            var vertices = mesh.Vertices.Select(v => which(v) ? move(v) : v).ToList();
            var triangles = Enumerable.Range(0, mesh.NumTriangles).Select(mesh.get_Triangle).Select(t => new[] { (int)t.get_Index(0), (int)t.get_Index(1), (int)t.get_Index(2) }).ToList();
            Geometry.Remove(mesh);
            Geometry.Add(new Mesh(vertices, triangles));
        }

        /// <summary>The points of the surface inside the box.</summary>
        public IList<XYZ> FindPoints(Outline boundingBox) => GetPoints().Where(p => boundingBox.Contains(p, 0)).ToList();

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

        /// <summary>Whether the point is one of the points on the outline of the surface.</summary>
        public bool IsBoundaryPoint(XYZ point) => GetBoundaryPoints().Any(p => p.IsAlmostEqualTo(point));

        /// <summary>The points of the surface that are not on its outline.</summary>
        public IList<XYZ> GetInteriorPoints()
        {
            var boundary = GetBoundaryPoints();
            return GetPoints().Where(p => !boundary.Contains(p)).ToList();
        }

        /// <summary>The topography surfaces that stand for the subregions on this surface.</summary>
        public IList<ElementId> GetHostedSubRegionIds() =>
            Document.Elements.OfType<TopographySurface>().Where(t => t.IsSiteSubRegion && t.AsSiteSubRegion().HostId == Id).Select(t => t.Id).ToList();

        public IList<XYZ> GetPoints() => Geometry.OfType<Mesh>().SelectMany(m => m.Vertices).ToList();

        private static bool InPlan(XYZ p, XYZ a, XYZ b, XYZ c)
        {
            double d1 = (p.X - b.X) * (a.Y - b.Y) - (a.X - b.X) * (p.Y - b.Y);
            double d2 = (p.X - c.X) * (b.Y - c.Y) - (b.X - c.X) * (p.Y - c.Y);
            double d3 = (p.X - a.X) * (c.Y - a.Y) - (c.X - a.X) * (p.Y - a.Y);
            return !((d1 < 0 || d2 < 0 || d3 < 0) && (d1 > 0 || d2 > 0 || d3 > 0));
        }

        /// <summary>Stand-in only: whether an edit scope has the surface open.</summary>
        internal bool IsInEditScope { get; set; }

        /// <summary>The pad whose own surface this is; none unless set.</summary>
        public ElementId AssociatedBuildingPadId { get; set; } = ElementId.InvalidElementId;

        /// <summary>Whether the surface is a building pad's own.</summary>
        public bool IsAssociatedWithBuildingPad => AssociatedBuildingPadId != ElementId.InvalidElementId;

        public bool IsSiteSubRegion => _subRegion != null;

        /// <summary>Points of a subregion or of a surface under a building pad are not edited directly.</summary>
        public bool ArePointsEditable => !IsSiteSubRegion && !IsAssociatedWithBuildingPad;

        /// <summary>No two of the points share a plan position (within the short-curve tolerance).</summary>
        public static bool ArePointsDistinct(IList<XYZ> points)
        {
            for (int i = 0; i < points.Count; i++)
                for (int j = i + 1; j < points.Count; j++)
                    if (new XYZ(points[i].X - points[j].X, points[i].Y - points[j].Y, 0).GetLength() < 0.0026)
                        return false;
            return true;
        }
        /// <summary>Whether the facets can make a surface of the points: each facet names three different points of the list
        /// and does not collapse to a line in plan.</summary>
        public static bool IsValidFaceSet(IList<PolymeshFacet> facets, IList<XYZ> points) =>
            facets.All(f => f.GetVertices().All(i => i >= 0 && i < points.Count) && f.GetVertices().Distinct().Count() == 3
                && System.Math.Abs((points[f.V2].X - points[f.V1].X) * (points[f.V3].Y - points[f.V1].Y) - (points[f.V2].Y - points[f.V1].Y) * (points[f.V3].X - points[f.V1].X)) > 1e-9);

        public ElementId MaterialId { get; set; } = ElementId.InvalidElementId;

        /// <summary>Stand-in only: makes the surface the element of a subregion.</summary>
        internal void SetSubRegion(SiteSubRegion subRegion) => _subRegion = subRegion;
    }
}
