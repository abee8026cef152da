// Stand-in for the host (Revit API): a face on a cylinder (a curved wall's side): its axis, origin and radius, bounded by its edge loops; the stand-in takes its surface as flat between its edges.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class CylindricalFace : Face
    {
        private readonly PlanarFace _span;

        /// <summary>Stand-in only: the face of the cylinder of the axis and radius through the origin, bounded by the loops.</summary>
        public CylindricalFace(IList<CurveLoop> loops, XYZ origin, XYZ axis, double radius) : base(loops)
        {
            _span = new PlanarFace(loops);
            Origin = origin;
            Axis = axis;
            Radius = radius;
        }

        public XYZ Axis { get; }

        public override SetComparisonResult Intersect(Curve curve, out IntersectionResultArray results) => _span.Intersect(curve, out results);

        public XYZ Origin { get; }

        public override IntersectionResult Project(XYZ point) => _span.Project(point);

        /// <summary>Stand-in only: the radius of the cylinder.</summary>
        public double Radius { get; }

        internal override Face Transformed(Transform transform) =>
            new CylindricalFace(Loops.Select(l => CurveLoop.CreateViaTransform(l, transform)).ToList(), transform.OfPoint(Origin), transform.OfVector(Axis), Radius);
    }
}
