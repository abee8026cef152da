// Stand-in for geometry3Sharp (g3): a line segment, held as its centre, unit direction and half length.
namespace g3
{
    public struct Segment2d : IParametricCurve2d
    {
        public Vector2d Center;
        public Vector2d Direction;
        public double Extent;

        public Segment2d(Vector2d p0, Vector2d p1)
        {
            Center = 0.5 * (p0 + p1);
            Direction = (p1 - p0).Normalized;
            Extent = 0.5 * (p1 - p0).Length;
        }

        public double ArcLength => 2 * Extent;

        public IParametricCurve2d Clone() => new Segment2d(P0, P1);

        /// <summary>The start (0) or the end (any other value).</summary>
        public Vector2d Endpoint(int i) => i == 0 ? P0 : P1;

        public bool HasArcLength => true;

        public bool IsClosed => false;

        public bool IsTransformable => true;

        public Vector2d P0 => Center - Extent * Direction;

        public Vector2d P1 => Center + Extent * Direction;

        public double ParamLength => 1;

        /// <summary>The point at the fraction t of the way from P0 to P1.</summary>
        public Vector2d PointBetween(double t) => Center + (2 * t - 1) * Extent * Direction;

        public void Reverse() => Direction = -Direction;

        public Vector2d SampleArcLength(double a) => P0 + a * Direction;

        public Vector2d SampleT(double t) => PointBetween(t);

        public Vector2d TangentT(double t) => Direction;

        public void Transform(ITransform2 xform) => this = new Segment2d(xform.TransformP(P0), xform.TransformP(P1));
    }
}
