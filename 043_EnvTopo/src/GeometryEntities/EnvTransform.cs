/*
 * Represents an affine map as a 3x3 matrix whose columns hold unit X, Y and Z basis vectors, plus
 * an Origin added after the matrix product. OfPoint computes M·p + Origin, while OfVector skips
 * the Origin. The basis setters normalize their input and write it into the matching matrix
 * column, so the matrix and the basis properties stay in step. Inverse builds the inverse matrix
 * from cofactors and the determinant, and moves the origin to match. CreateReflection combines
 * these pieces: it builds a frame on the mirror plane, inverts it, flips local Z and maps back.
 * ToTransform copies the result into a Revit Transform.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using EnvTopo.GeometryEntities.ResultingSurfaceIoC.Utils;

namespace EnvTopo.GeometryEntities
{
    public class EnvTransform
    {
        /// <summary>
        /// Column 0 holds BasisX, column 1 BasisY and column 2 BasisZ. The row index selects the X,
        /// Y or Z component.
        /// </summary>
        private double[,] _matrix;
        private EnvPoint _basisX;
        private EnvPoint _basisY;
        private EnvPoint _basisZ;

        /// <summary>
        /// Read only by OfPoint and Inverse, not by OfVector.
        /// </summary>
        public EnvPoint Origin { get; set; }

        public EnvPoint BasisX
        {
            get => _basisX;
            set
            {
                // The value is normalized before it is stored, so an input of (3,0,0) becomes
                // (1,0,0) in both the field and column 0. Scaling therefore cannot be set through
                // these setters.
                _basisX = value.Normalize();
                _matrix[0, 0] = _basisX.X;
                _matrix[1, 0] = _basisX.Y;
                _matrix[2, 0] = _basisX.Z;
            }
        }
        public EnvPoint BasisY
        {
            get => _basisY;
            set
            {
                _basisY = value.Normalize();
                _matrix[0, 1] = _basisY.X;
                _matrix[1, 1] = _basisY.Y;
                _matrix[2, 1] = _basisY.Z;
            }
        }
        public EnvPoint BasisZ
        {
            get => _basisZ;
            set
            {
                _basisZ = value.Normalize();
                _matrix[0, 2] = _basisZ.X;
                _matrix[1, 2] = _basisZ.Y;
                _matrix[2, 2] = _basisZ.Z;
            }
        }

        /// <summary>
        /// Starts from an all-zero matrix, which the basis setters then fill; IdentityMet does
        /// this.
        /// </summary>
        private EnvTransform()
        {
            _matrix = new double[3,3];
        }
        /// <summary>
        /// Keeps the given array by reference and reads the basis vectors from its columns,
        /// normalizing them. The array entries themselves are not rescaled.
        /// </summary>
        private EnvTransform(double[,] matrix)
        {
            _matrix = matrix;
            _basisX = new EnvPoint(_matrix[0, 0], _matrix[1, 0], _matrix[2, 0]).Normalize();
            _basisY = new EnvPoint(_matrix[0, 1], _matrix[1, 1], _matrix[2, 1]).Normalize();
            _basisZ = new EnvPoint(_matrix[0, 2], _matrix[1, 2], _matrix[2, 2]).Normalize();
        }
        public EnvTransform Inverse => CreateInversed();
        /// <summary>
        /// For the map p -&gt; M·p + O, the inverse is q -&gt; M⁻¹·q − M⁻¹·O. That is why the new
        /// origin is the inverse matrix applied to the negated origin.
        /// </summary>
        private EnvTransform CreateInversed()
        {
            double[,] matrix = InverseMatrix(_matrix);

            return new EnvTransform(matrix)
            {
                Origin = Multiply(matrix, Origin.Negate())
            };
        }

        /// <summary>
        /// Builds a new instance on every access, so callers such as CreateReflection can change it
        /// without affecting others.
        /// </summary>
        public static EnvTransform Identity => IdentityMet();
        private static EnvTransform IdentityMet()
        {
            return new EnvTransform
            {
                Origin = EnvPoint.Zero,
                BasisX = EnvPoint.BasisX,
                BasisY = EnvPoint.BasisY,
                BasisZ = EnvPoint.BasisZ,
            };
        }

        public EnvPoint OfPoint(EnvPoint envPoint)
        {
            return Multiply(_matrix, envPoint) + Origin;
        }

        /// <summary>
        /// Computes the inverse as the adjugate divided by the determinant. Because the cofactors
        /// are taken from the transposed copy, entry (i, j) gets the original's cofactor at (j, i),
        /// which is exactly the adjugate entry. A determinant within 1e-6 of zero, as with two
        /// equal columns, returns null.
        /// </summary>
        private double[,] InverseMatrix(double[,] array)
        {
            double determinant = default;
            double[,] workArray = TransformArray(array);

            determinant = CalculateDeterminant(workArray);

            if (Math.Abs(determinant) < 1e-6)
                return null;

            double[,] returnedArray = new double[3, 3];

            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    returnedArray[i, j] = GetInversedArrayElem(workArray, i, j) / determinant;
                }
            }

            return returnedArray;
        }
        private double[,] TransformArray(double[,] array)
        {
            double[,] refinedArray = new double[3, 3];
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    refinedArray[i, j] = array[j, i];
                }
            }

            return refinedArray;
        }
        /// <summary>
        /// Rule of Sarrus: the three down-right diagonal products minus the three down-left ones.
        /// For the identity matrix this gives 1.
        /// </summary>
        private double CalculateDeterminant(double[,] a)
        {
            return a[0,0] * a[1,1] * a[2,2] + 
                   a[1,0] * a[2,1] * a[0,2] + 
                   a[0,1] * a[1,2] * a[2,0] - 
                   a[2,0] * a[1,1] * a[0,2] - 
                   a[2,1] * a[1,2] * a[0,0] - 
                   a[1,0] * a[0,1] * a[2,2];
        }
        /// <summary>
        /// Returns the cofactor: the 2x2 minor's determinant times (-1)^(i+j). So (0,1) and (1,0)
        /// are negated, while (0,0) and (1,1) keep their sign.
        /// </summary>
        private double GetInversedArrayElem(double[,] array, int i, int j)
        {
            double[,] interArray = GetInterArray(array, i, j);

            return Math.Pow(-1, i + j) * (interArray[0, 0] * interArray[1, 1] - interArray[0, 1] * interArray[1, 0]);
        }
        /// <summary>
        /// Copies the four remaining entries in row order. elem counts kept rows and elemSec counts
        /// kept columns, and elemSec resets for each row. Dropping row 0 and column 1 of the
        /// identity gives [[0,0],[0,1]].
        /// </summary>
        private double[,] GetInterArray(double[,] array, int iForMiss, int jForMiss)
        {
            double[,] returnedArray = new double[2,2];

            for(int i = 0, elem = 0, j, elemSec = 0; i < 3; i++)
            {
                if (i == iForMiss)
                    continue;
                for (j = 0; j < 3; j++)
                {
                    if (j == jForMiss)
                        continue;
                    returnedArray[elem, elemSec] = array[i, j];
                    elemSec++;
                }
                elemSec = 0;
                elem++;
            }

            return returnedArray;
        }
        /// <summary>
        /// Each matrix column, which is a basis vector, is scaled by the matching point coordinate
        /// and the results are summed. So the input (1,0,0) returns the first column.
        /// </summary>
        private EnvPoint Multiply(double[,] matrix, EnvPoint point)
        {
            return new EnvPoint(
                matrix[0, 0] * point.X + matrix[0, 1] * point.Y + matrix[0, 2] * point.Z,
                matrix[1, 0] * point.X + matrix[1, 1] * point.Y + matrix[1, 2] * point.Z,
                matrix[2, 0] * point.X + matrix[2, 1] * point.Y + matrix[2, 2] * point.Z);
        }

        /// <summary>
        /// Uses the normalized basis fields rather than the raw matrix columns.
        /// </summary>
        public Transform ToTransform()
        {
            var transform = Transform.Identity;

            transform.BasisX = _basisX.ToXYZ();
            transform.BasisY = _basisY.ToXYZ();
            transform.BasisZ = _basisZ.ToXYZ();
            transform.Origin = Origin.ToXYZ();

            return transform;
        }

        public EnvPoint OfVector(EnvPoint point) => Multiply(_matrix, point);

        /// <summary>
        /// With T as the plane frame (local Z along the normal, origin on the plane), the linear
        /// part of the reflection is T·diag(1,1,−1)·T⁻¹. Each world axis is carried into local
        /// coordinates, its Z is negated, and it is carried back.
        /// </summary>
        public static EnvTransform CreateReflection(EnvPoint normal, EnvPoint origin)
        {
            EnvTransform transform = Identity;

            transform.Origin = origin;

            (EnvPoint dBasis, EnvPoint eBasis) = GetBasisByNormal(normal.Normalize());

            transform.BasisX = dBasis;
            transform.BasisZ = normal;
            transform.BasisY = eBasis;

            // The inverse is taken once the frame is complete, so it captures both the move to the
            // plane origin and the rotation into the local frame.
            EnvTransform invertedTransform = transform.Inverse;

            EnvTransform reflectionTransform = Identity;

            reflectionTransform.BasisX = ReflectVector(EnvPoint.BasisX, invertedTransform, transform);
            reflectionTransform.BasisY = ReflectVector(EnvPoint.BasisY, invertedTransform, transform);
            reflectionTransform.BasisZ = ReflectVector(EnvPoint.BasisZ, invertedTransform, transform);

            // Finds the world origin in plane coordinates, mirrors it through local Z and maps it
            // back; that image is the reflection's translation. For normal (0,0,1) and plane
            // origin (0,0,5), the world origin is local (0,0,−5), which flips to (0,0,5) and maps
            // back to (0,0,10).
            EnvPoint transformationAngleStart = invertedTransform.OfPoint(EnvPoint.Zero);
            EnvPoint transformationAngleEnd = new EnvPoint(transformationAngleStart.X, transformationAngleStart.Y, -transformationAngleStart.Z);

            reflectionTransform.Origin = transform.OfPoint(transformationAngleEnd);

            return reflectionTransform;
        }

        private static EnvPoint ReflectVector(EnvPoint point, EnvTransform inversedTransform, EnvTransform interTransform)
        {
            // OfVector is used on both sides, so only directions are mirrored. Translation comes
            // only from the origin.
            EnvPoint vec = inversedTransform.OfVector(point);

            EnvPoint invertedVec = new EnvPoint(vec.X, vec.Y, -vec.Z);

            return interTransform.OfVector(invertedVec);
        }
        private static (EnvPoint, EnvPoint) GetBasisByNormal(EnvPoint normal)
        {
            // Picks the first component whose magnitude exceeds 1e-6. If none does, FirstOrDefault
            // yields index 0.
            int zeroIndex = Enumerable.Range(0, 3)
                .Select((s, index) => (normal[s], index))
                .FirstOrDefault(x => Math.Abs(x.Item1) > 1e-6).Item2;

            // Sets that component to minus the sum of the others divided by it, setting the rest
            // to one, and then normalizes the vector.
            EnvPoint pointA = GetBasisX(zeroIndex, Enumerable.Range(0, 3).Except(new List<int>() {zeroIndex}).ToList().Sum(s => -normal[s]) / normal[zeroIndex]);
            // A·normal is zero by construction, and A × (normal × A) equals the normal, so (A, B,
            // normal) is a right-handed frame. For normal (0,0,1), A is (1,1,0)/√2 and B is
            // (−1,1,0)/√2.
            EnvPoint pointB = normal.CrossProduct(pointA).Normalize();

            return (pointA, pointB);
        }
        /// <summary>
        /// Puts value at the chosen index and 1 in the other two positions, then normalizes.
        /// </summary>
        private static EnvPoint GetBasisX(int notZeroIndex, double value)
        {
            switch (notZeroIndex)
            {
                case 0:
                    return new EnvPoint(value, 1.0, 1.0).Normalize();
                case 1:
                    return new EnvPoint(1.0, value, 1.0).Normalize();
                case 2:
                    return new EnvPoint(1.0, 1.0, value).Normalize();
                default:
                    throw new Exception("Wrong index.");
            }
        }
        /// <summary>
        /// Keeps the identity basis and uses point as the origin, so OfPoint adds point while
        /// OfVector leaves vectors unchanged.
        /// </summary>
        public static EnvTransform CreateTranslation(EnvPoint point)
        {
            EnvTransform transform = Identity;

            transform.BasisX = EnvPoint.BasisX;
            transform.BasisY = EnvPoint.BasisY;
            transform.BasisZ = EnvPoint.BasisZ;
            transform.Origin = point;

            return transform;
        }
    }
}
