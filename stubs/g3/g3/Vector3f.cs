// Stand-in for geometry3Sharp (g3): a 3D vector of floats.
namespace g3
{
    public struct Vector3f
    {
        public float x;
        public float y;
        public float z;

        public Vector3f(double x, double y, double z)
        {
            this.x = (float)x;
            this.y = (float)y;
            this.z = (float)z;
        }
    }
}
