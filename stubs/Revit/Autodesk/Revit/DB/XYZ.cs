// Stand-in for the host (Revit API): a 3D point or vector in internal units (feet), computed for real.
using System;

namespace Autodesk.Revit.DB
{
    public class XYZ
    {
        public XYZ() { }

        public XYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static XYZ BasisX => new XYZ(1, 0, 0);

        public static XYZ BasisY => new XYZ(0, 1, 0);

        public static XYZ BasisZ => new XYZ(0, 0, 1);

        public double this[int index] => index == 0 ? X : index == 1 ? Y : index == 2 ? Z : throw new ArgumentOutOfRangeException(nameof(index));

        public XYZ Add(XYZ source) => this + source;

        public double AngleOnPlaneTo(XYZ right, XYZ normal)
        {
            double angle = Math.Atan2(normal.DotProduct(CrossProduct(right)), DotProduct(right));
            return angle < 0 ? angle + 2 * Math.PI : angle;
        }

        public double AngleTo(XYZ source)
        {
            double cos = DotProduct(source) / (GetLength() * source.GetLength());
            return Math.Acos(Math.Max(-1, Math.Min(1, cos)));
        }

        public XYZ CrossProduct(XYZ source) => new XYZ(Y * source.Z - Z * source.Y, Z * source.X - X * source.Z, X * source.Y - Y * source.X);

        public double DistanceTo(XYZ source) => (this - source).GetLength();

        public XYZ Divide(double value) => this / value;

        public double DotProduct(XYZ source) => X * source.X + Y * source.Y + Z * source.Z;

        public double GetLength() => Math.Sqrt(X * X + Y * Y + Z * Z);

        public bool IsAlmostEqualTo(XYZ source) => IsAlmostEqualTo(source, 1e-9);

        public bool IsAlmostEqualTo(XYZ source, double tolerance) => DistanceTo(source) <= tolerance;

        public bool IsUnitLength() => Math.Abs(GetLength() - 1) < 1e-9;

        public bool IsZeroLength() => GetLength() < 1e-9;

        public XYZ Multiply(double value) => this * value;

        public XYZ Negate() => -this;

        public XYZ Normalize()
        {
            double length = GetLength();
            return length == 0 ? new XYZ(0, 0, 0) : this / length;
        }

        public XYZ Subtract(XYZ source) => this - source;

        public override string ToString() => $"({X}, {Y}, {Z})";

        public double TripleProduct(XYZ middle, XYZ right) => DotProduct(middle.CrossProduct(right));

        public double X { get; }

        public double Y { get; }

        public double Z { get; }

        public static XYZ Zero => new XYZ(0, 0, 0);

        public static XYZ operator +(XYZ left, XYZ right) => new XYZ(left.X + right.X, left.Y + right.Y, left.Z + right.Z);

        public static XYZ operator -(XYZ left, XYZ right) => new XYZ(left.X - right.X, left.Y - right.Y, left.Z - right.Z);

        public static XYZ operator -(XYZ source) => new XYZ(-source.X, -source.Y, -source.Z);

        public static XYZ operator *(XYZ left, double value) => new XYZ(left.X * value, left.Y * value, left.Z * value);

        public static XYZ operator *(double value, XYZ right) => right * value;

        public static XYZ operator /(XYZ left, double value) => new XYZ(left.X / value, left.Y / value, left.Z / value);
    }
}
