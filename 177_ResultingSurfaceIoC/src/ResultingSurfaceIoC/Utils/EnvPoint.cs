/*
 * Holds a three-coordinate value that serves both as a point and as a direction vector. It is
 * built from raw doubles or from a Revit XYZ, and ToXYZ turns it back. Its coordinates never
 * change after construction, so operators, Normalize, Negate and the products each return a new
 * instance. Length and equality tests use a tolerance of 1e-9, and the left/right sign of a turn
 * uses 1e-10.
 */
using System;
using Autodesk.Revit.DB;

namespace ResultingSurfaceIoC.Utils
{
    /// <summary>
    /// Wrapper class for XYZ type.
    /// </summary>
    namespace ResultingSurfaceIoC.Utils
    {
        public class EnvPoint
        {
            /// <summary>
            /// The coordinates are set only in the constructors. The class has no equality
            /// operator, so == compares instances, and value equality needs DistanceTo or the
            /// tolerance methods.
            /// </summary>
            private readonly double _x;
            private readonly double _y;
            private readonly double _z;
            private readonly uint _id;

            public EnvPoint(double x, double y, double z)
            {
                _x = x;
                _y = y;
                _z = z;
            }

            /// <summary>
            /// Copies the three coordinates once; a null XYZ throws NullReferenceException on the
            /// first read.
            /// </summary>
            public EnvPoint(XYZ xyz)
            {
                _x = xyz.X;
                _y = xyz.Y;
                _z = xyz.Z;
            }

            public double X => _x;

            public double Y => _y;

            public double Z => _z;

            public uint Id => _id;

            /// <summary>
            /// Each read of these four properties builds a new point, so two reads give two
            /// different instances.
            /// </summary>
            public static EnvPoint BasisX => new(1, 0, 0);

            public static EnvPoint BasisY => new(0, 1, 0);

            public static EnvPoint BasisZ => new(0, 0, 1);

            public static EnvPoint Zero => new(0, 0, 0);

            public double DistanceTo(EnvPoint envPoint)
            {
                return Math.Sqrt(Math.Pow(X - envPoint.X, 2) + Math.Pow(Y - envPoint.Y, 2) + Math.Pow(Z - envPoint.Z, 2));
            }

            public double GetLength()
            {
                return Math.Sqrt(Math.Pow(X, 2) + Math.Pow(Y, 2) + Math.Pow(Z, 2));
            }

            public static EnvPoint operator +(EnvPoint first, EnvPoint second)
            {
                return new EnvPoint(first.X + second.X, first.Y + second.Y, first.Z + second.Z);
            }

            public static EnvPoint operator -(EnvPoint first, EnvPoint second)
            {
                return new EnvPoint(first.X - second.X, first.Y - second.Y, first.Z - second.Z);
            }

            /// <summary>
            /// Dividing by zero follows double arithmetic and gives infinite or NaN coordinates
            /// rather than an exception.
            /// </summary>
            public static EnvPoint operator /(EnvPoint first, double value)
            {
                return new EnvPoint(first.X / value, first.Y / value, first.Z / value);
            }

            public static EnvPoint operator *(EnvPoint first, double value)
            {
                return new EnvPoint(first.X * value, first.Y * value, first.Z * value);
            }

            public static EnvPoint operator *(double value, EnvPoint first)
            {
                return new EnvPoint(first.X * value, first.Y * value, first.Z * value);
            }

            public static EnvPoint operator -(EnvPoint first)
            {
                return first.Negate();
            }

            public EnvPoint Copy() => new EnvPoint(X, Y, Z);

            /// <summary>The same point seen from above (X and Y within the point tolerance, 1e-9, Z ignored).</summary>
            public bool IsEqualInProjectionToXOY(EnvPoint other) => Math.Abs(X - other.X) < 1e-9 && Math.Abs(Y - other.Y) < 1e-9;

            /// <summary>The point raised by the distance (the second edge of a thin strip along a line).</summary>
            public EnvPoint GetSecondaryOffset(double distance) => new EnvPoint(X, Y, Z + distance);

            /// <summary>The point with its coordinates rounded to the precision (its height too, when asked).</summary>
            public EnvPoint OfPointWithRoundedCoordinates(double precision, bool roundZ) =>
                new EnvPoint(Math.Round(X / precision) * precision, Math.Round(Y / precision) * precision,
                    roundZ ? Math.Round(Z / precision) * precision : Z);

            /// <summary>The point with each coordinate rounded to the tool's fixed precision of 1e-6.</summary>
            public EnvPoint ModPointByPrecision() => OfPointWithRoundedCoordinates(global::ResultingSurfaceIoC.Services.Common.GlobalTolerance.EpsilonE6, true);

            public EnvPoint Normalize()
            {
                // A vector shorter than 1e-9 comes back as the same instance, unscaled, so callers
                // can receive a non-unit result. Otherwise, for example, (3, 4, 0) has length 5
                // and becomes (0.6, 0.8, 0).
                if (IsZeroLength()) return this;
                return this / GetLength();
            }

            public EnvPoint Negate()
            {
                return new EnvPoint(-X, -Y, -Z);
            }

            /// <summary>
            /// Right-handed: BasisX crossed with BasisY gives (0, 0, 1), and swapping the operands
            /// flips the sign.
            /// </summary>
            public EnvPoint CrossProduct(EnvPoint source)
            {
                return new EnvPoint(Y * source.Z - Z * source.Y, Z * source.X - X * source.Z,
                    X * source.Y - Y * source.X);
            }

            public double DotProduct(EnvPoint source)
            {
                return X * source.X + Y * source.Y + Z * source.Z;
            }

            public bool IsAlmostEqualTo(EnvPoint source, double value)
            {
                // Compares directions, not positions, because both sides are normalized first. So
                // (2, 0, 0) and (5, 0, 0) match, while (1, 0, 0) and (0, 1, 0) end up about 1.41
                // apart and do not.
                return Normalize().DistanceTo(source.Normalize()) < value;
            }

            public bool IsAlmostEqualTo(EnvPoint EnvPoint)
            {
                return IsAlmostEqualTo(EnvPoint, 1e-9);
            }

            public XYZ ToXYZ()
            {
                return new XYZ(X, Y, Z);
            }

            public bool IsZeroLength()
            {
                return GetLength() < 1e-9;
            }

            public double Multiply(EnvPoint point)
            {
                return X * point.X + Y * point.Y + Z * point.Z;
            }

            /// <summary>
            /// Calculates angle between this and input vectors.
            /// </summary>
            /// <param name="point"/>
            /// <returns>The value in range from -PI to PI.</returns>
            public double AngleToOnHorizontalPlane(EnvPoint point)
            {
                // The cosine uses all three coordinates, while the sign comes only from the Z of
                // the cross product, that is, the turn as seen from above.
                var cosPhi = DotProduct(point) / (GetLength() * point.GetLength());
                // Rounding can push the ratio just past ±1, where Math.Acos returns NaN; clamping
                // keeps it in range.
                if (cosPhi > 1.0)
                    cosPhi = 1;
                if (cosPhi < -1.0)
                    cosPhi = -1;

                var signAngle = WhichWay(point);
                // When the cross product's Z is zero the sign is 0, so the general formula would
                // give 0 even for opposite vectors. This branch returns π for them, for example
                // for (1, 0, 0) against (−1, 0, 0).
                if (signAngle == 0 && Math.Abs(cosPhi + 1f) < 1e-9)
                    return Math.PI;
                // For (1, 0, 0) against (0, 1, 0) the cosine is 0, acos gives π/2 and the sign is
                // +1, so the result is π/2. Against (0, −1, 0) the sign is −1 and the result is
                // −π/2.
                return Math.Acos(cosPhi) * signAngle;
            }

            /// <param name="point"> Second vector</param>
            /// <param name="tolerance"> Accepted tolerance</param>
            public bool AreCoincident(EnvPoint point, double tolerance)
            {
                var scalar = DotProduct(point);
                var cosPhi = Math.Abs(scalar / (GetLength() * point.GetLength()));

                return Math.Abs(cosPhi - GetLength() * point.GetLength() / cosPhi) < tolerance;
            }

            /// <summary>
            /// Gives +1 when x lies counterclockwise from this vector seen from +Z and −1 when
            /// clockwise. It gives 0 when the cross product's Z is under 1e-10 in magnitude.
            /// </summary>
            private int WhichWay(EnvPoint x)
            {
                var crossProduct = CrossProduct(x).Z;
                if (Math.Abs(crossProduct) < 1e-10) crossProduct = 0;
                return Math.Sign(crossProduct);
            }

            /// <summary>
            /// Indexes 0, 1 and 2 give X, Y and Z, and any other index throws; GetOrthogonalBasisXY
            /// in EnvTransform reads coordinates this way.
            /// </summary>
            public double this[int idx] => idx switch
            {
                0 => X,
                1 => Y,
                2 => Z,
                _ => throw new Exception(Resources.EnvPointInvalidIndex)
            };
        }
    }

}
