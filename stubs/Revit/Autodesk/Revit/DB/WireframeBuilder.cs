// Stand-in for the host (Revit API): collects the curves of a wireframe shape for a direct shape.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class WireframeBuilder
    {
        public void AddCurve(Curve curve) => Curves.Add(curve);

        /// <summary>Stand-in only: the curves added.</summary>
        internal List<GeometryObject> Curves { get; } = new List<GeometryObject>();
    }
}
