// Stand-in for CGALDotNetGeometry (not served by NuGet): a triangle in 3D.
using System;
using CGALDotNetGeometry.Numerics;

namespace CGALDotNetGeometry.Shapes
{
    public struct Triangle3d : IEquatable<Triangle3d>
    {
        public Point3d A;
        public Point3d B;
        public Point3d C;

        public Triangle3d(Point3d a, Point3d b, Point3d c)
        {
            A = a;
            B = b;
            C = c;
        }

        public bool Equals(Triangle3d other) => A == other.A && B == other.B && C == other.C;

        public override bool Equals(object obj) => obj is Triangle3d other && Equals(other);

        public override int GetHashCode() => (A.GetHashCode() * 397 ^ B.GetHashCode()) * 397 ^ C.GetHashCode();
    }
}
