// Stand-in for the host (Revit API): casts a ray against the faces of the targeted element's solids in the view's document.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ReferenceIntersector
    {
        private readonly ElementId _targetElementId;
        private readonly FindReferenceTarget _targetType;
        private readonly View3D _view;

        public ReferenceIntersector(ElementId targetElementId, FindReferenceTarget targetType, View3D view3d)
        {
            _targetElementId = targetElementId;
            _targetType = targetType;
            _view = view3d;
        }

        /// <summary>The nearest face of the target crossed by the ray, or null.</summary>
        public ReferenceWithContext FindNearest(XYZ origin, XYZ direction) => Find(origin, direction).FirstOrDefault();

        /// <summary>Every face of the target crossed by the ray from origin along direction, nearest first (faces only are looked for here).</summary>
        public IList<ReferenceWithContext> Find(XYZ origin, XYZ direction)
        {
            var hits = new List<ReferenceWithContext>();
            var element = _view.Document.GetElement(_targetElementId);
            if (element == null || (_targetType != FindReferenceTarget.Face && _targetType != FindReferenceTarget.All))
                return hits;
            var ray = Line.CreateBound(origin, origin + direction.Normalize() * 1e6);
            foreach (var face in element.get_Geometry(new Options()).OfType<Solid>().SelectMany(s => s.Faces))
                if (face.Intersect(ray, out var results) == SetComparisonResult.Overlap)
                    foreach (IntersectionResult r in results)
                        hits.Add(new ReferenceWithContext(new Reference(element, face) { GlobalPoint = r.XYZPoint }, r.XYZPoint.DistanceTo(origin)));
            return hits.OrderBy(h => h.Proximity).ToList();
        }
    }
}
