/*
 * Immutable three-component value used both as a point and as a vector. Every operator and method
 * returns a new instance rather than changing this one. The one exception is Normalize on a
 * near-zero vector, which returns the same instance. It converts to and from Revit XYZ and
 * provides distances, dot and cross products, and a signed angle measured about the Z axis.
 * Tolerances are fixed: 1e-10 for zero length and default equality, and 1e-7 for the parallel
 * test.
 */
using System;
using Autodesk.Revit.DB;

namespace EnvTopo.GeometryEntities.ResultingSurfaceIoC.Utils
{
    public class EnvPoint
    {
        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public EnvPoint(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public EnvPoint(XYZ xyz)
        {
            X = xyz.X;
            Y = xyz.Y;
            Z = xyz.Z;
        }

        /// <summary>
        /// Each access creates a new instance.
        /// </summary>
        public static EnvPoint BasisX => new EnvPoint(1, 0, 0);
        public static EnvPoint BasisY => new EnvPoint(0, 1, 0);
        public static EnvPoint BasisZ => new EnvPoint(0, 0, 1);
        public static EnvPoint Zero => new EnvPoint(0, 0, 0);

        public double DistanceTo(EnvPoint envPoint)
        {
            return Math.Sqrt(Math.Pow(X - envPoint.X, 2) +
                             Math.Pow(Y - envPoint.Y, 2) +
                             Math.Pow(Z - envPoint.Z, 2));
        }

        public double GetLength()
        {
            return Math.Sqrt(Math.Pow(X, 2) + 
                                Math.Pow(Y, 2) + 
                                Math.Pow(Z, 2));
        }

        public static EnvPoint operator +(EnvPoint first, EnvPoint second)
        {
            return new EnvPoint(first.X + second.X, 
                                first.Y + second.Y,
                                first.Z + second.Z);
        }

        public static EnvPoint operator -(EnvPoint first, EnvPoint second)
        {
            return new EnvPoint(first.X - second.X, 
                                first.Y - second.Y,
                                first.Z - second.Z);
        }

        public static EnvPoint operator /(EnvPoint first, double value)
        {
            return new EnvPoint(first.X / value, 
                                first.Y / value,
                                first.Z / value);
        }

        public static EnvPoint operator *(EnvPoint first, double value)
        {
            return new EnvPoint(first.X * value, 
                                first.Y * value,
                                first.Z * value);
        }

        public static EnvPoint operator *(double value, EnvPoint first)
        {
            return new EnvPoint(first.X * value, 
                                first.Y * value,
                                first.Z * value);
        }

        /// <summary>
        /// Unary minus delegates to Negate.
        /// </summary>
        public static EnvPoint operator -(EnvPoint first)
        {
            return first.Negate();
        }
        
        public EnvPoint Normalize()
        {
            // A vector shorter than 1e-10 is returned unchanged instead of being divided by its
            // near-zero length.
            if (IsZeroLength()) return this;
            return this / GetLength();
        }

        public EnvPoint Negate()
        {
            return new EnvPoint(-X, -Y, -Z);
        }

        public EnvPoint CrossProduct(EnvPoint source)
        {
            return new EnvPoint(Y * source.Z - Z * source.Y, 
                                Z * source.X - X * source.Z, 
                                X * source.Y - Y * source.X);
        }

        public double DotProduct(EnvPoint source)
        {
            return X * source.X + Y * source.Y + Z * source.Z;
        }

        public bool IsAlmostEqualTo(EnvPoint source, double value)
        {
            // Compares directions, not positions, because both vectors are normalized first. So
            // (1,0,0) and (5,0,0) count as equal, while near-zero vectors stay unnormalized and
            // are compared as given.
            return Normalize().DistanceTo(source.Normalize()) < value;
        }
        
        public bool IsAlmostEqualTo(EnvPoint EnvPoint)
        {
            // The default tolerance is 1e-10 on the distance between the two unit vectors.
            return IsAlmostEqualTo(EnvPoint, 1e-10);
        }

        public XYZ ToXYZ()
        {
            return new XYZ(X, Y, Z);
        }

        public bool IsZeroLength()
        {
            return GetLength() < 1e-10;
        }
        
        /// <summary>
        /// Gives the same value as DotProduct.
        /// </summary>
        public double Multiply(EnvPoint point)
        {
            return X * point.X + Y * point.Y + Z * point.Z;
        }

        public double AngleTo(EnvPoint point)
        {
            // A zero-length vector makes this NaN. The clamps below do not catch NaN, so the angle
            // is NaN too.
            var cosine = DotProduct(point) / (GetLength() * point.GetLength());
            // Rounding can push the cosine just outside [-1, 1], where Math.Acos returns NaN.
            // Clamping keeps parallel vectors at exactly 0 or pi.
            if (cosine > 1.0) cosine = 1.0;
            if (cosine < -1.0) cosine = -1.0;
            // Acos gives 0 to pi from the full 3D vectors; only the sign comes from the Z of the
            // cross product. Example: (1,0,0) to (0,1,0) gives +pi/2, and to (0,-1,0) gives -pi/2,
            // so counterclockwise seen from +Z is positive.
            var angle = Math.Acos(cosine);
            var sign = GetSign(point);
            return angle * sign;
        }

        private int GetSign(EnvPoint point)
        {
            var crossProductZValue = CrossProduct(point).Z;
            // Near-parallel vectors (relative to their lengths) get sign 1, so opposite directions
            // give pi.
            if (Math.Abs(crossProductZValue) < 1e-7 * GetLength() * point.GetLength()) crossProductZValue = 0;
            return crossProductZValue < 0 ? -1 : 1;
        }

        /// <summary>
        /// Indexes 0, 1 and 2 map to X, Y and Z; any other index throws.
        /// </summary>
        public double this[int idx]
        {
            get
            {
                switch (idx)
                {
                    case 0: return this.X;
                    case 1: return this.Y;
                    case 2: return this.Z;
                    default: throw new Exception("bad index of EnvPoint");
                }
            }
        }
    }
}
