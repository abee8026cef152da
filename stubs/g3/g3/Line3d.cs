// Stand-in for geometry3Sharp (g3): an infinite 3D line through an origin along a unit direction.
namespace g3
{
    public struct Line3d
    {
        public Vector3d Origin;
        public Vector3d Direction;

        public Line3d(Vector3d origin, Vector3d direction)
        {
            Origin = origin;
            Direction = direction.Normalized;
        }

        /// <summary>The parameter of the point's projection on the line.</summary>
        public double Project(Vector3d p) => (p - Origin).Dot(Direction);

        public Vector3d PointAt(double d) => Origin + d * Direction;
    }
}
