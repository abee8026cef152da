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

        public double DistanceSquared(Vector2d p)
        {
            var diff = p - PointAt(Project(p));
            return diff.Dot(diff);
        }
    }
}
