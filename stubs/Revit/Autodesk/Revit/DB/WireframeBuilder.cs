// Stand-in for the host (Revit API): builds the curves of a wireframe direct shape.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class WireframeBuilder : ShapeBuilder
    {
        private readonly List<Curve> _curves = new List<Curve>();
        private readonly List<Point> _points = new List<Point>();

        public void AddCurve(Curve curve) => _curves.Add(curve);

        public void AddPoint(Point point) => _points.Add(point);

        internal override IList<GeometryObject> GetGeometry() => _curves.Cast<GeometryObject>().Concat(_points).ToList();
    }
}
