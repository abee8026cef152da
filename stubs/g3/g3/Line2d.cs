// Stand-in for geometry3Sharp (g3): an infinite 2D line through an origin along a unit direction.
namespace g3
{
    public struct Line2d
    {
        public Vector2d Origin;
        public Vector2d Direction;

        public Line2d(Vector2d origin, Vector2d direction)
        {
            Origin = origin;
            Direction = direction;
        }

        public Vector2d PointAt(double d) => Origin + d * Direction;

        public double Project(Vector2d p) => (p - Origin).Dot(Direction);

        /// <summary>Where the two lines cross; Vector2d.MaxValue when they are parallel.</summary>
        public Vector2d IntersectionPoint(ref Line2d other, double dotThresh = MathUtil.ZeroTolerance)
        {
            double denominator = Direction.Cross(other.Direction);
            if (System.Math.Abs(denominator) < dotThresh)
                return Vector2d.MaxValue;
            double t = (other.Origin - Origin).Cross(other.Direction) / denominator;
            return PointAt(t);
        }

        public double DistanceSquared(Vector2d p)
        {
            var diff = p - PointAt(Project(p));
            return diff.Dot(diff);
        }
    }
}
