// Stand-in for the host (Revit API): casts a ray against the faces of the targeted elements' solids and the triangles of their meshes (or of the elements that pass its filter) in the view's document.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ReferenceIntersector
    {
        private readonly ElementFilter _filter;
        private readonly ElementId _targetElementId;
        private readonly ICollection<ElementId> _targetElementIds;
        private readonly FindReferenceTarget _targetType;
        private readonly View3D _view;

        public ReferenceIntersector(ICollection<ElementId> targetElementIds, FindReferenceTarget targetType, View3D view3d)
        {
            _targetElementIds = targetElementIds;
            _targetType = targetType;
            _view = view3d;
        }

        public ReferenceIntersector(ElementId targetElementId, FindReferenceTarget targetType, View3D view3d)
        {
            _targetElementId = targetElementId;
            _targetType = targetType;
            _view = view3d;
        }

        /// <summary>Every element of the view's document is a target, its faces looked for.</summary>
        public ReferenceIntersector(View3D view3d) : this((ElementFilter)null, FindReferenceTarget.All, view3d) { }

        public ReferenceIntersector(ElementFilter filter, FindReferenceTarget targetType, View3D view3d)
        {
            _filter = filter;
            _targetType = targetType;
            _view = view3d;
        }

        /// <summary>The nearest face of the target crossed by the ray, or null.</summary>
        public ReferenceWithContext FindNearest(XYZ origin, XYZ direction) => Find(origin, direction).FirstOrDefault();

        /// <summary>Every face of the target crossed by the ray from origin along direction, nearest first (faces only are looked for here).</summary>
        public IList<ReferenceWithContext> Find(XYZ origin, XYZ direction)
        {
            var hits = new List<ReferenceWithContext>();
            var elements = _targetElementId != null || _targetElementIds != null
                ? (_targetElementIds ?? new[] { _targetElementId }).Select(id => _view.Document.GetElement(id)).Where(e => e != null)
                : _view.Document.Elements.Where(e => _filter == null || _filter.PassesFilter(e)).ToList();
            var ray = Line.CreateBound(origin, origin + direction.Normalize() * 1e6);
            foreach (var element in elements)
            {
                var geometry = element.get_Geometry(new Options())?.ToList() ?? new List<GeometryObject>();
                if (_targetType == FindReferenceTarget.Face || _targetType == FindReferenceTarget.All || _targetType == FindReferenceTarget.Element)
                    foreach (var face in geometry.OfType<Solid>().SelectMany(s => s.Faces))
                        if (face.Intersect(ray, out var results) == SetComparisonResult.Overlap)
                            foreach (IntersectionResult r in results)
                                hits.Add(new ReferenceWithContext(new Reference(element, face) { GlobalPoint = r.XYZPoint }, r.XYZPoint.DistanceTo(origin)));
                // A mesh (a topography surface's) is hit where the ray crosses one of its triangles.
                if (_targetType == FindReferenceTarget.Mesh || _targetType == FindReferenceTarget.All || _targetType == FindReferenceTarget.Element)
                    foreach (var mesh in geometry.OfType<Mesh>())
                        for (int i = 0; i < mesh.NumTriangles; i++)
                            if (HitsTriangle(origin, direction.Normalize(), mesh.get_Triangle(i), out var distance))
                                hits.Add(new ReferenceWithContext(new Reference(element, mesh) { GlobalPoint = origin + direction.Normalize() * distance }, distance));
            }
            return hits.OrderBy(h => h.Proximity).ToList();
        }

        // Moller-Trumbore: the distance along the ray to where it crosses the triangle (edges included).
        private static bool HitsTriangle(XYZ origin, XYZ direction, MeshTriangle triangle, out double distance)
        {
            distance = 0;
            XYZ a = triangle.get_Vertex(0), ab = triangle.get_Vertex(1) - a, ac = triangle.get_Vertex(2) - a;
            var p = direction.CrossProduct(ac);
            double det = ab.DotProduct(p);
            if (System.Math.Abs(det) < 1e-12)
                return false;
            var t = origin - a;
            double u = t.DotProduct(p) / det;
            var q = t.CrossProduct(ab);
            double v = direction.DotProduct(q) / det;
            distance = ac.DotProduct(q) / det;
            return u >= -1e-9 && v >= -1e-9 && u + v <= 1 + 1e-9 && distance >= 0;
        }

        /// <summary>Linked documents are not searched by the stand-in.</summary>
        public bool FindReferencesInRevitLinks { get; set; }

        public bool IsValidObject => true;
    }
}
