// Stand-in for geometry3Sharp (g3): a triangle in the plane.
namespace g3
{
    public struct Triangle2d
    {
        public Vector2d V0;
        public Vector2d V1;
        public Vector2d V2;

        public Triangle2d(Vector2d v0, Vector2d v1, Vector2d v2)
        {
            V0 = v0;
            V1 = v1;
            V2 = v2;
        }
    }
}
