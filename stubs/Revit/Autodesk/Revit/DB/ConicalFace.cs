// Stand-in for the host (Revit API): a face on a cone (a revolved slanted edge): its axis, origin and half angle, bounded by its edge loops; the stand-in takes its surface as flat between its edges.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ConicalFace : Face
    {
        private readonly PlanarFace _span;

        /// <summary>Stand-in only: the face of the cone of the axis and half angle with its apex at the origin, bounded by the loops.</summary>
        public ConicalFace(IList<CurveLoop> loops, XYZ origin, XYZ axis, double halfAngle) : base(loops)
        {
            _span = new PlanarFace(loops);
            Origin = origin;
            Axis = axis;
            HalfAngle = halfAngle;
        }

        public XYZ Axis { get; }

        public double HalfAngle { get; }

        public override SetComparisonResult Intersect(Curve curve, out IntersectionResultArray results) => _span.Intersect(curve, out results);

        public XYZ Origin { get; }

        public override IntersectionResult Project(XYZ point) => _span.Project(point);

        internal override Face Transformed(Transform transform) =>
            new ConicalFace(Loops.Select(l => CurveLoop.CreateViaTransform(l, transform)).ToList(), transform.OfPoint(Origin), transform.OfVector(Axis), HalfAngle);
    }
}
