// Stand-in for the host (Revit API): an affine transform (origin and three basis vectors), computed for real.
using System;

namespace Autodesk.Revit.DB
{
    public class Transform
    {
        public Transform(Transform source)
        {
            Origin = source.Origin;
            BasisX = source.BasisX;
            BasisY = source.BasisY;
            BasisZ = source.BasisZ;
        }

        private Transform() { }

        public XYZ BasisX { get; set; } = XYZ.BasisX;

        public XYZ BasisY { get; set; } = XYZ.BasisY;

        public XYZ BasisZ { get; set; } = XYZ.BasisZ;

        /// <summary>The mirror in the plane.</summary>
        public static Transform CreateReflection(Plane plane)
        {
            XYZ n = plane.Normal.Normalize();
            XYZ Mirror(XYZ v) => v - n * (2 * v.DotProduct(n));
            return new Transform { BasisX = Mirror(XYZ.BasisX), BasisY = Mirror(XYZ.BasisY), BasisZ = Mirror(XYZ.BasisZ), Origin = n * (2 * plane.Origin.DotProduct(n)) };
        }

        public static Transform CreateRotation(XYZ axis, double angle) => CreateRotationAtPoint(axis, angle, XYZ.Zero);

        public static Transform CreateRotationAtPoint(XYZ axis, double angle, XYZ origin)
        {
            XYZ u = axis.Normalize();
            double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c;
            var rotation = new Transform
            {
                BasisX = new XYZ(t * u.X * u.X + c, t * u.X * u.Y + s * u.Z, t * u.X * u.Z - s * u.Y),
                BasisY = new XYZ(t * u.X * u.Y - s * u.Z, t * u.Y * u.Y + c, t * u.Y * u.Z + s * u.X),
                BasisZ = new XYZ(t * u.X * u.Z + s * u.Y, t * u.Y * u.Z - s * u.X, t * u.Z * u.Z + c),
            };
            rotation.Origin = origin - rotation.OfVector(origin);
            return rotation;
        }

        public static Transform CreateTranslation(XYZ vector) => new Transform { Origin = vector };

        public double Determinant => BasisX.TripleProduct(BasisY, BasisZ);

        public static Transform Identity => new Transform();

        public Transform Inverse
        {
            get
            {
                double d = Determinant;
                var inverse = new Transform
                {
                    BasisX = new XYZ(BasisY.Y * BasisZ.Z - BasisZ.Y * BasisY.Z, BasisZ.Y * BasisX.Z - BasisX.Y * BasisZ.Z, BasisX.Y * BasisY.Z - BasisY.Y * BasisX.Z) / d,
                    BasisY = new XYZ(BasisZ.X * BasisY.Z - BasisY.X * BasisZ.Z, BasisX.X * BasisZ.Z - BasisZ.X * BasisX.Z, BasisY.X * BasisX.Z - BasisX.X * BasisY.Z) / d,
                    BasisZ = new XYZ(BasisY.X * BasisZ.Y - BasisZ.X * BasisY.Y, BasisZ.X * BasisX.Y - BasisX.X * BasisZ.Y, BasisX.X * BasisY.Y - BasisY.X * BasisX.Y) / d,
                };
                inverse.Origin = -inverse.OfVector(Origin);
                return inverse;
            }
        }

        /// <summary>Whether the bases are at right angles and of one length.</summary>
        public bool IsConformal => Math.Abs(BasisX.DotProduct(BasisY)) < 1e-9 && Math.Abs(BasisY.DotProduct(BasisZ)) < 1e-9 && Math.Abs(BasisX.DotProduct(BasisZ)) < 1e-9
            && Math.Abs(BasisX.GetLength() - BasisY.GetLength()) < 1e-9 && Math.Abs(BasisY.GetLength() - BasisZ.GetLength()) < 1e-9;

        public bool IsIdentity => Origin.IsZeroLength() && BasisX.IsAlmostEqualTo(XYZ.BasisX) && BasisY.IsAlmostEqualTo(XYZ.BasisY) && BasisZ.IsAlmostEqualTo(XYZ.BasisZ);

        public Transform Multiply(Transform right) => this * right;

        public XYZ OfPoint(XYZ point) => Origin + OfVector(point);

        public XYZ OfVector(XYZ vector) => BasisX * vector.X + BasisY * vector.Y + BasisZ * vector.Z;

        public XYZ Origin { get; set; } = XYZ.Zero;

        /// <summary>The scale of a uniformly scaled transform: the length of its first basis vector.</summary>
        public double Scale => BasisX.GetLength();

        /// <summary>The transform with its basis scaled (its origin unchanged).</summary>
        public Transform ScaleBasis(double scale) => new Transform { BasisX = BasisX * scale, BasisY = BasisY * scale, BasisZ = BasisZ * scale, Origin = Origin };

        /// <summary>The transform scaled, its origin with it.</summary>
        public Transform ScaleBasisAndOrigin(double scale) => new Transform { BasisX = BasisX * scale, BasisY = BasisY * scale, BasisZ = BasisZ * scale, Origin = Origin * scale };

        /// <summary>Whether the two transforms are the same within the tolerance of their points.</summary>
        public bool AlmostEqual(Transform right) => Origin.IsAlmostEqualTo(right.Origin) && BasisX.IsAlmostEqualTo(right.BasisX) && BasisY.IsAlmostEqualTo(right.BasisY) && BasisZ.IsAlmostEqualTo(right.BasisZ);

        /// <summary>Sets the basis vector of the axis: 0 for X, 1 for Y, 2 for Z.</summary>
        public void set_Basis(int index, XYZ basis)
        {
            if (index == 0) BasisX = basis;
            else if (index == 1) BasisY = basis;
            else if (index == 2) BasisZ = basis;
            else throw new Autodesk.Revit.Exceptions.ArgumentException("The index of a basis vector is 0, 1 or 2.");
        }

        public static Transform operator *(Transform left, Transform right) => new Transform
        {
            Origin = left.OfPoint(right.Origin),
            BasisX = left.OfVector(right.BasisX),
            BasisY = left.OfVector(right.BasisY),
            BasisZ = left.OfVector(right.BasisZ),
        };
    }
}
