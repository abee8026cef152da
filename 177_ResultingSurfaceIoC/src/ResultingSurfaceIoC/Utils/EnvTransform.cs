/*
 * Models an affine transform as a 3×3 matrix whose columns are the X, Y and Z bases, plus an
 * origin. A point p maps to x·BasisX + y·BasisY + z·BasisZ + Origin, as with Revit's Transform.
 * Both constructors are private, so instances come only from Identity or Inverse, and the other
 * factories start from Identity and overwrite its parts. The basis setters normalize each vector
 * and write it into its matrix column. Inverse works through cofactors and the determinant, and
 * CreateReflection flips the local Z of a frame built on the plane.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC.Utils;

public class EnvTransform
{
    /// <summary>
    /// Column j holds basis j, so cells [0,0], [1,0] and [2,0] are BasisX, and row i times a point
    /// gives output coordinate i.
    /// </summary>
    private double[,] _coeff;
    private EnvPoint _origin;
    
    private EnvTransform()
    {
        _coeff = new double[3, 3];
    }

    /// <summary>
    /// The matrix is kept as given, while the basis properties become its columns normalized.
    /// OfPoint and OfVector read the matrix, so for a non-orthonormal matrix the lengths they apply
    /// can differ from the basis properties.
    /// </summary>
    private EnvTransform(double[,] coeff)
    {
        _coeff = coeff;
        _basisX = new EnvPoint(_coeff[0, 0], _coeff[1, 0], _coeff[2, 0]).Normalize();
        _basisY = new EnvPoint(_coeff[0, 1], _coeff[1, 1], _coeff[2, 1]).Normalize();
        _basisZ = new EnvPoint(_coeff[0, 2], _coeff[1, 2], _coeff[2, 2]).Normalize();
    }
    
    public EnvPoint Origin
    {
        get => _origin;
        set => _origin = value;
    }

    private EnvPoint _basisX;

    public EnvPoint BasisX
    {
        get => _basisX;
        set
        {
            // Normalizing here drops any scale, so setting (2, 0, 0) stores (1, 0, 0).
            _basisX = value.Normalize();
            _coeff[0, 0] = _basisX.X;
            _coeff[1, 0] = _basisX.Y;
            _coeff[2, 0] = _basisX.Z;
        }
    }

    private EnvPoint _basisY;

    public EnvPoint BasisY
    {
        get => _basisY;
        set
        {
            _basisY = value.Normalize();
            _coeff[0, 1] = _basisY.X;
            _coeff[1, 1] = _basisY.Y;
            _coeff[2, 1] = _basisY.Z;
        }
    }

    private EnvPoint _basisZ;

    public EnvPoint BasisZ
    {
        get => _basisZ;
        set
        {
            _basisZ = value.Normalize();
            _coeff[0, 2] = _basisZ.X;
            _coeff[1, 2] = _basisZ.Y;
            _coeff[2, 2] = _basisZ.Z;
        }
    }

    public EnvTransform Inverse => GetInverse();

    private EnvTransform GetInverse()
    {
        var invCoeff = GetInverse(_coeff);
        // For p ↦ Mp + o the inverse is q ↦ M⁻¹q − M⁻¹o, hence the origin M⁻¹·(−o). A translation
        // by (1, 2, 3) inverts to identity bases with origin (−1, −2, −3).
        return new EnvTransform(invCoeff) {Origin = GetInverse(invCoeff, Origin * -1)};
    }

    /// <summary>
    /// Each read builds a new instance, so factories can change what they get without affecting
    /// other callers.
    /// </summary>
    public static EnvTransform Identity => GetIdentity();

    private static EnvTransform GetIdentity()
    {
        return new EnvTransform
        {
            Origin = EnvPoint.Zero,
            BasisX = EnvPoint.BasisX,
            BasisY = EnvPoint.BasisY,
            BasisZ = EnvPoint.BasisZ
        };
    }

    public EnvPoint OfPoint(EnvPoint envPoint)
    {
        // The two-argument GetInverse used here is a plain matrix-times-vector product. With
        // BasisX (0, 1, 0) and BasisY (−1, 0, 0), the point (1, 0, 0) maps to (0, 1, 0) plus the
        // origin.
        return GetInverse(_coeff, envPoint) + Origin;
    }
    
    private double[,] GetInverse(double[,] matrix)
    {
        var determinantOfMatrix = GetMatrix(matrix);
        var matDet = GetDeterminant(determinantOfMatrix);
        // A determinant under 1e-10 in magnitude counts as singular, and null is returned instead
        // of a matrix.
        if (Math.Abs(matDet) < 1E-10)
        {
            return null;
        }
        var result = new double[3, 3];
        for (var i = 0; i < 3; i++)
        {
            for (var j = 0; j < 3; j++)
            {
                // The cofactor at (i, j) of the transposed matrix is the cofactor at (j, i) of the
                // original. Dividing it by the determinant therefore gives the adjugate over the
                // determinant, which is the inverse.
                result[i, j] = GetInvertedElement(determinantOfMatrix, i, j) / matDet;
            }
        }
        return result;
    }
    
    private double[,] GetMatrix(double[,] matrix)
    {
        var ret = new double[3, 3];
        for (var i = 0; i < 3; i++)
        {
            for (var j = 0; j < 3; j++)
            {
                ret[i, j] = matrix[j, i];
            }
        }
        return ret;
    }
    
    private double GetDeterminant(double[,] mat)
    {
        // Sarrus' rule: three products along the wrapping down-right diagonals minus three along
        // the down-left ones.
        var determinant = mat[0, 0] * mat[1, 1] * mat[2, 2] * 1.0
                          + mat[1, 0] * mat[2, 1] * mat[0, 2] * 1.0
                          + mat[0, 1] * mat[1, 2] * mat[2, 0] * 1.0
                          - mat[2, 0] * mat[1, 1] * mat[0, 2] * 1.0
                          - mat[2, 1] * mat[1, 2] * mat[0, 0] * 1.0
                          - mat[1, 0] * mat[0, 1] * mat[2, 2] * 1.0;
        return determinant;
    }
    
    private double GetInvertedElement(double[,] source, int row, int column)
    {
        var submatrix = GetSubMatrix(source, row, column);

        // The signed 2×2 minor, whose sign alternates as (−1)^(row+column).
        return Math.Pow(-1, row + column) * (submatrix[0, 0] * submatrix[1, 1] - submatrix[0, 1] * submatrix[1, 0]);
    }

    private double[,] GetSubMatrix(double[,] source, int row, int column)
    {
        var submatrix = new double[2, 2];
        // k and m walk the 2×2 result while the skipped row and column are left out; m resets for
        // each kept row.
        var k = 0;
        var m = 0;
        for (var i = 0; i < 3; i++)
        {
            if (i == row)
            {
                continue;
            }
            for (var j = 0; j < 3; j++)
            {
                if (j == column)
                {
                    continue;
                }
                submatrix[k, m] = source[i, j];
                m++;
            }
            m = 0;
            k++;
        }

        return submatrix;
    }
    
    private EnvPoint GetInverse(double[,] source, EnvPoint envPoint)
    {
        return new EnvPoint(
            source[0, 0] * envPoint.X + source[0, 1] * envPoint.Y + source[0, 2] * envPoint.Z,
            source[1, 0] * envPoint.X + source[1, 1] * envPoint.Y + source[1, 2] * envPoint.Z,
            source[2, 0] * envPoint.X + source[2, 1] * envPoint.Y + source[2, 2] * envPoint.Z
        );
    }
    
    public Transform ToTransform()
    {
        var transform = Transform.Identity;
        transform.BasisX = _basisX.ToXYZ();
        transform.BasisY = _basisY.ToXYZ();
        transform.BasisZ = _basisZ.ToXYZ();
        transform.Origin = Origin.ToXYZ();
        return transform;
    }
    
    /// <summary>
    /// Same product as OfPoint but without the origin, so directions are rotated and not moved.
    /// </summary>
    public EnvPoint OfVector(EnvPoint point)
    {
        return GetInverse(_coeff, point);
    }
    
    public bool IsIdentity()
    {
        // Every basis and the origin must lie within 1e-10 of the identity's.
        return _origin.DistanceTo(EnvPoint.Zero) < 1e-10
               && _basisX.DistanceTo(EnvPoint.BasisX) < 1e-10
               && _basisY.DistanceTo(EnvPoint.BasisY) < 1e-10
               && _basisZ.DistanceTo(EnvPoint.BasisZ) < 1e-10;
    }
    
    public static EnvTransform CreateReflection(EnvPoint normal, EnvPoint origin)
    {
        var reflTrf = Identity;
        var normalizedNormal = normal.Normalize();
        var (basisX, basisY) = GetOrthogonalBasisXY(normalizedNormal);

        reflTrf.Origin = origin;
        reflTrf.BasisX = basisX;
        reflTrf.BasisY = basisY;
        reflTrf.BasisZ = normalizedNormal;

        var inverseTrf = reflTrf.Inverse;

        var refl = Identity;
        // Each world axis is taken into the plane's local frame, its local Z is flipped, and it is
        // mapped back. For normal (0, 0, 1), BasisZ becomes (0, 0, −1).
        refl.BasisX = ReflectBasis(EnvPoint.BasisX, inverseTrf, reflTrf);
        refl.BasisY = ReflectBasis(EnvPoint.BasisY, inverseTrf, reflTrf);
        refl.BasisZ = ReflectBasis(EnvPoint.BasisZ, inverseTrf, reflTrf);

        // The world origin is mirrored the same way to give the translation part. For normal (0,
        // 0, 1) and plane origin (0, 0, 5), it lands at (0, 0, 10).
        var invOrigin = inverseTrf.OfPoint(EnvPoint.Zero);
        var reflectedInvOrigin = new EnvPoint(invOrigin.X, invOrigin.Y, -invOrigin.Z);
        refl.Origin = reflTrf.OfPoint(reflectedInvOrigin);
        return refl;
    }

    // Helper method to reflect basis transformations
    private static EnvPoint ReflectBasis(EnvPoint basisVector, EnvTransform inverseTrf, EnvTransform reflTrf)
    {
        // These are vectors, so the plane's origin plays no part here.
        var transformed = inverseTrf.OfVector(basisVector);
        var reflectedZ = new EnvPoint(transformed.X, transformed.Y, -transformed.Z);
        return reflTrf.OfVector(reflectedZ);
    }

    // Helper method to obtain orthogonal basis vectors
    private static (EnvPoint, EnvPoint) GetOrthogonalBasisXY(EnvPoint normal)
    {
        // Find the first non-zero component of the normal vector
        var index = Enumerable.Range(0, 3)
            .Select((component, position) => (Math.Abs(normal[component]), position))
            .FirstOrDefault(item => item.Item1 > 1e-10).Item2;

        // Solve that component so the vector is orthogonal to the normal
        var value = Enumerable.Range(0, 3)
            .Except(new List<int> { index })
            .ToList()
            .Sum(component => -normal[component]) / normal[index];

        // For normal (0, 0, 1) the first non-zero component is Z and the solved value is 0. basisX
        // is then (1, 1, 0) normalized, and basisY is about (−0.707, 0.707, 0).
        var basisX = index switch
        {
            0 => new EnvPoint(value, 1, 1).Normalize(),
            1 => new EnvPoint(1, value, 1).Normalize(),
            2 => new EnvPoint(1, 1, value).Normalize(),
            _ => throw new Exception("Invalid index for the smallest component of the normal vector.")
        };

        // Compute the cross product of normal and basisX to get the second orthogonal vector
        var basisY = normal.CrossProduct(basisX).Normalize();

        return (basisX, basisY);
    }


    
    public static EnvTransform CreateTranslation(EnvPoint point)
    {
        // The result maps any point p to p + point.
        var translation = Identity;
        translation.BasisX = EnvPoint.BasisX;
        translation.BasisY = EnvPoint.BasisY;
        translation.BasisZ = EnvPoint.BasisZ;
        translation.Origin = point;
        return translation;
    }
}
