// Stand-in for geometry3Sharp (g3): where an infinite 2D line meets a segment (one point; none when parallel).
namespace g3
{
    public class IntrLine2Segment2
    {
        public Line2d Line;
        public Segment2d Segment;
        public Vector2d Point;
        public int Quantity;

        public IntrLine2Segment2(Line2d line, Segment2d segment)
        {
            Line = line;
            Segment = segment;
        }

        public bool Find()
        {
            Quantity = 0;
            double denominator = Line.Direction.Cross(Segment.Direction);
            if (System.Math.Abs(denominator) < MathUtil.ZeroTolerance)
                return false;
            Vector2d diff = Segment.Center - Line.Origin;
            double s = Line.Direction.Cross(diff) / denominator;
            if (System.Math.Abs(s) > Segment.Extent + MathUtil.ZeroTolerance)
                return false;
            Point = Segment.Center - s * Segment.Direction;
            Quantity = 1;
            return true;
        }
    }
}
