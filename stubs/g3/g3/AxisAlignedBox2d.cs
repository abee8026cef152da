// Stand-in for geometry3Sharp (g3): an axis-aligned rectangle, grown to contain points and boxes; Empty contains nothing.
namespace g3
{
    public struct AxisAlignedBox2d
    {
        public Vector2d Min;
        public Vector2d Max;

        public AxisAlignedBox2d(Vector2d min, Vector2d max)
        {
            Min = min;
            Max = max;
        }

        public Vector2d Center => new Vector2d(0.5 * (Min.x + Max.x), 0.5 * (Min.y + Max.y));

        public void Contain(Vector2d v)
        {
            Min = new Vector2d(System.Math.Min(Min.x, v.x), System.Math.Min(Min.y, v.y));
            Max = new Vector2d(System.Math.Max(Max.x, v.x), System.Math.Max(Max.y, v.y));
        }

        public void Contain(AxisAlignedBox2d box)
        {
            Contain(box.Min);
            Contain(box.Max);
        }

        public static readonly AxisAlignedBox2d Empty = new AxisAlignedBox2d(new Vector2d(double.MaxValue, double.MaxValue), new Vector2d(-double.MaxValue, -double.MaxValue));
    }
}
