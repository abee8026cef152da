// Stand-in for geometry3Sharp (g3): a 3D line segment between two end points.
namespace g3
{
    public struct Segment3d
    {
        public Vector3d P0;
        public Vector3d P1;

        public Segment3d(Vector3d p0, Vector3d p1)
        {
            P0 = p0;
            P1 = p1;
        }

        public Vector3d Center => 0.5 * (P0 + P1);

        public Vector3d Direction => (P1 - P0).Normalized;

        public double Length => (P1 - P0).Length;
    }
}
