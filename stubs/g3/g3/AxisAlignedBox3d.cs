// Stand-in for geometry3Sharp (g3): an axis-aligned 3D box; Empty holds nothing until a point is contained.
namespace g3
{
    public struct AxisAlignedBox3d
    {
        public Vector3d Min;
        public Vector3d Max;

        public AxisAlignedBox3d(Vector3d min, Vector3d max)
        {
            Min = min;
            Max = max;
        }

        public static readonly AxisAlignedBox3d Empty = new AxisAlignedBox3d(new Vector3d(double.MaxValue, double.MaxValue, double.MaxValue), new Vector3d(-double.MaxValue, -double.MaxValue, -double.MaxValue));

        public void Contain(Vector3d v)
        {
            Min = new Vector3d(System.Math.Min(Min.x, v.x), System.Math.Min(Min.y, v.y), System.Math.Min(Min.z, v.z));
            Max = new Vector3d(System.Math.Max(Max.x, v.x), System.Math.Max(Max.y, v.y), System.Math.Max(Max.z, v.z));
        }

        public bool Intersects(AxisAlignedBox3d box) =>
            !(box.Max.x < Min.x || box.Min.x > Max.x || box.Max.y < Min.y || box.Min.y > Max.y || box.Max.z < Min.z || box.Min.z > Max.z);
    }
}
