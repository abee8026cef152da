// Stand-in for the host (Revit API): casts a ray against the faces of the targeted elements' solids (or of the elements that pass its filter) in the view's document.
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
            if (_targetType != FindReferenceTarget.Face && _targetType != FindReferenceTarget.All)
                return hits;
            var ray = Line.CreateBound(origin, origin + direction.Normalize() * 1e6);
            foreach (var element in elements)
                foreach (var face in element.get_Geometry(new Options())?.OfType<Solid>().SelectMany(s => s.Faces) ?? Enumerable.Empty<Face>())
                    if (face.Intersect(ray, out var results) == SetComparisonResult.Overlap)
                        foreach (IntersectionResult r in results)
                            hits.Add(new ReferenceWithContext(new Reference(element, face) { GlobalPoint = r.XYZPoint }, r.XYZPoint.DistanceTo(origin)));
            return hits.OrderBy(h => h.Proximity).ToList();
        }

        /// <summary>Linked documents are not searched by the stand-in.</summary>
        public bool FindReferencesInRevitLinks { get; set; }

        public bool IsValidObject => true;
    }
}
