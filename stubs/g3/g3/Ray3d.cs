// Stand-in for geometry3Sharp (g3): a ray from an origin along a direction (made unit length unless told it is).
namespace g3
{
    public struct Ray3d
    {
        public Vector3d Origin;
        public Vector3d Direction;

        public Ray3d(Vector3d origin, Vector3d direction, bool bIsNormalized = false)
        {
            Origin = origin;
            Direction = bIsNormalized ? direction : direction.Normalized;
        }

        public Vector3d PointAt(double d) => Origin + d * Direction;
    }
}
