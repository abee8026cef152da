// Stand-in for the host (Revit API): a face of a solid.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public abstract class Face : GeometryObject
    {
        public abstract double Area { get; }

        public abstract XYZ ComputeNormal(UV point);

        public abstract EdgeArrayArray EdgeLoops { get; }

        public abstract XYZ Evaluate(UV point);

        public IList<CurveLoop> GetEdgesAsCurveLoops() => EdgeLoops.Cast<EdgeArray>().Select(loop => CurveLoop.Create(loop.Cast<Edge>().Select(e => e.AsCurve()).ToList())).ToList();

        public abstract IntersectionResult Project(XYZ point);

        public Reference Reference { get; set; }
    }
}
