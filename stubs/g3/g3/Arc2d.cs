// Stand-in for geometry3Sharp (g3): a circular arc, counterclockwise from its start angle to its end angle (degrees) unless reversed.
using System;

namespace g3
{
    public class Arc2d : IParametricCurve2d
    {
        public double AngleEndDeg;
        public double AngleStartDeg;
        public Vector2d Center;
        public bool IsReversed;
        public double Radius;

        public Arc2d(Vector2d center, double radius, double startDeg, double endDeg)
        {
            Center = center;
            Radius = radius;
            AngleStartDeg = startDeg;
            AngleEndDeg = endDeg;
            // The sweep always runs counterclockwise, so an end below the start goes once round.
            if (AngleEndDeg < AngleStartDeg)
                AngleEndDeg += 360;
        }

        /// <summary>From vStart counterclockwise to the direction of vEnd, at vStart's distance.</summary>
        public Arc2d(Vector2d center, Vector2d vStart, Vector2d vEnd)
            : this(center, (vStart - center).Length, AngleDeg(vStart - center), AngleDeg(vEnd - center))
        {
        }

        private static double AngleDeg(Vector2d v) => Math.Atan2(v.y, v.x) * MathUtil.Rad2Deg;

        /// <summary>The start and end points, in the direction of travel.</summary>
        public Vector2d P0 => SampleT(0.0);

        public Vector2d P1 => SampleT(1.0);

        public double ArcLength => Radius * (AngleEndDeg - AngleStartDeg) * MathUtil.Deg2Rad;

        public IParametricCurve2d Clone() => new Arc2d(Center, Radius, AngleStartDeg, AngleEndDeg) { IsReversed = IsReversed };

        public bool HasArcLength => true;

        public bool IsClosed => false;

        public bool IsTransformable => true;

        public double ParamLength => 1;

        public void Reverse() => IsReversed = !IsReversed;

        public Vector2d SampleArcLength(double a) => SampleT(a / ArcLength);

        public Vector2d SampleT(double t)
        {
            double deg = IsReversed ? (1 - t) * AngleEndDeg + t * AngleStartDeg : (1 - t) * AngleStartDeg + t * AngleEndDeg;
            double rad = deg * MathUtil.Deg2Rad;
            return Center + Radius * new Vector2d(Math.Cos(rad), Math.Sin(rad));
        }

        /// <summary>The unit direction of travel at t.</summary>
        public Vector2d TangentT(double t)
        {
            var radial = (SampleT(t) - Center).Normalized;
            var tangent = new Vector2d(-radial.y, radial.x);
            return IsReversed ? -tangent : tangent;
        }

        /// <summary>Moves the centre and ends with the transformation; a mirroring one swaps the ends so the arc stays counterclockwise.</summary>
        public void Transform(ITransform2 xform)
        {
            Vector2d start = xform.TransformP(SampleT(IsReversed ? 1 : 0)), end = xform.TransformP(SampleT(IsReversed ? 0 : 1));
            var x = xform.TransformV(new Vector2d(1, 0));
            var y = xform.TransformV(new Vector2d(0, 1));
            bool mirrored = x.Cross(y) < 0;
            var arc = mirrored ? new Arc2d(xform.TransformP(Center), end, start) : new Arc2d(xform.TransformP(Center), start, end);
            Center = arc.Center;
            Radius = arc.Radius;
            AngleStartDeg = arc.AngleStartDeg;
            AngleEndDeg = arc.AngleEndDeg;
            IsReversed = mirrored ? !IsReversed : IsReversed;
        }
    }
}
