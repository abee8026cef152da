// Stand-in for the host (Revit API): builds the curves of a wireframe direct shape.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class WireframeBuilder : ShapeBuilder
    {
        private readonly List<Curve> _curves = new List<Curve>();

        public void AddCurve(Curve curve) => _curves.Add(curve);

        internal override IList<GeometryObject> GetGeometry() => _curves.Cast<GeometryObject>().ToList();
    }
}
