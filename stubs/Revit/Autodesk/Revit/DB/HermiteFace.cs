// Stand-in for the host (Revit API): a face on a Hermite surface (a wall along a spline): its control points, bounded by its edge loops; the stand-in takes its surface as flat between its edges.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class HermiteFace : Face
    {
        private readonly PlanarFace _span;

        /// <summary>Stand-in only: the face through the control points, bounded by the loops.</summary>
        public HermiteFace(IList<CurveLoop> loops, IList<XYZ> points) : base(loops)
        {
            _span = new PlanarFace(loops);
            Points = points.ToList();
        }

        public override SetComparisonResult Intersect(Curve curve, out IntersectionResultArray results) => _span.Intersect(curve, out results);

        /// <summary>The control points of the surface.</summary>
        public IList<XYZ> Points { get; }

        public override IntersectionResult Project(XYZ point) => _span.Project(point);

        internal override Face Transformed(Transform transform) =>
            new HermiteFace(Loops.Select(l => CurveLoop.CreateViaTransform(l, transform)).ToList(), Points.Select(transform.OfPoint).ToList());
    }
}
