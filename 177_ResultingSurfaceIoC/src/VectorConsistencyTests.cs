/*
 * Checks that EnvPoint arithmetic matches Revit's XYZ on random integer-valued vectors. It covers
 * eleven operations: cross, dot, add, subtract, scalar multiply on both sides, divide, distance,
 * length, normalize and negate. Each check builds the same values in both types, applies the
 * operation to each and compares the results within an absolute tolerance. Run repeats the whole
 * set ten times and throws on the first mismatch; otherwise it reports success.
 */
using System;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class VectorConsistencyTests : INamed
{
    /// <summary>
    /// An absolute bound applied to each component and to scalar results. It does not scale with
    /// magnitude.
    /// </summary>
    private const double Tolerance = 1e-10;

    /// <summary>
    /// Unseeded, so every run tests different values and a failure may not repeat.
    /// </summary>
    private readonly Random random = new Random();

    public string Name => UsedNames.EnvPointTest;

    /// <summary>
    /// The interface entry point simply runs the checks.
    /// </summary>
    StatusMessage INamed.Execute() => Run();


    public StatusMessage Run()
    {
        // Ten rounds with fresh random inputs each time. An exception in one check stops all later
        // checks and rounds.
        for (int i = 0; i < 10; i++)
        {
            this.EnvPoint_Cross();
            this.EnvPoint_Dot();
            this.EnvPointTest_Plus();
            this.EnvPointTest_Minus();
            this.EnvPointTest_MultiplayByNumber();
            this.EnvPointTest_Multiplay();
            this.EnvPointTest_Divide();
            this.EnvPointTest_DistanceTo();
            this.EnvPointTest_Length();
            this.EnvPointTest_Normalize();
            this.EnvPointTest_Negate();
        }

        return StatusMessage.CreateSucceeded();
    }

    private void EnvPointTest_Divide()
    {
        var number = GetDouble();
        var xyz = GetXYZ();
        var envPoint = xyz.ToEnvPoint();

        // The divisor comes from NextDouble, so it lies in [0, 1).
        var xyz1 = xyz / number;
        var envPoint1 = envPoint / number;

        if (!this.Equals(xyz1, envPoint1))
        {
            throw new Exception("IsTheSame test failed");
        }
    }

    private void EnvPointTest_Multiplay()
    {
        var number = GetDouble();
        var xyz = GetXYZ();
        var envPoint = xyz.ToEnvPoint();

        // The scalar sits on the left here, which exercises the number * vector operator. The next
        // check puts it on the right.
        var xyz1 = number * xyz;
        var envPoint1 = number * envPoint;

        if (!this.Equals(xyz1, envPoint1))
        {
            throw new Exception("IsTheSame test failed");
        }
    }

    private void EnvPointTest_MultiplayByNumber()
    {
        var number = GetDouble();
        var xyz = GetXYZ();
        var envPoint = xyz.ToEnvPoint();

        var xyz1 = xyz * number;
        var envPoint1 = envPoint * number;

        if (!this.Equals(xyz1, envPoint1))
        {
            throw new Exception("IsTheSame test failed");
        }
    }

    private void EnvPointTest_Plus()
    {
        var xyz = GetXYZ();
        var xyz1 = GetXYZ();
        var envPoint = xyz.ToEnvPoint();
        var envPoint1 = xyz1.ToEnvPoint();

        var xyz2 = xyz + xyz1;
        var envPoint2 = envPoint + envPoint1;

        if (!this.Equals(xyz2, envPoint2))
        {
            throw new Exception("IsTheSame test failed");
        }
    }

    private void EnvPointTest_Minus()
    {
        var xyz = GetXYZ();
        var xyz1 = GetXYZ();
        var envPoint = xyz.ToEnvPoint();
        var envPoint1 = xyz1.ToEnvPoint();

        var xyz2 = xyz - xyz1;
        var envPoint2 = envPoint - envPoint1;

        if (!this.Equals(xyz2, envPoint2))
        {
            throw new Exception("IsTheSame test failed");
        }
    }

    private void EnvPoint_Cross()
    {
        var xyz = GetXYZ();
        var xyz1 = GetXYZ();
        var envPoint = xyz.ToEnvPoint();
        var envPoint1 = xyz1.ToEnvPoint();

        var xyz2 = xyz.CrossProduct(xyz1);
        var envPoint2 = envPoint.CrossProduct(envPoint1);

        if (!this.Equals(xyz2, envPoint2))
        {
            throw new Exception("IsTheSame test failed");
        }
    }

    private void EnvPoint_Dot()
    {
        var xyz = GetXYZ();
        var xyz1 = GetXYZ();
        var envPoint = xyz.ToEnvPoint();
        var envPoint1 = xyz1.ToEnvPoint();

        var xyz2 = xyz.DotProduct(xyz1);
        var envPoint2 = envPoint.DotProduct(envPoint1);

        // Dot returns a single number, so it is compared directly instead of through the component
        // check.
        if (Math.Abs(xyz2 - envPoint2) >= Tolerance)
        {
            throw new Exception("IsTheSame test failed");
        }
    }

    /// <summary>
    /// Every component must differ by less than the tolerance. For example, Z values of 3 and 3 +
    /// 1e-9 fail, because 1e-9 is not below 1e-10.
    /// </summary>
    private bool Equals(XYZ x, EnvPoint y)
    {
        return Math.Abs(x.X - y.X) < Tolerance
               && Math.Abs(x.Y - y.Y) < Tolerance
               && Math.Abs(x.Z - y.Z) < Tolerance;
    }

    private XYZ GetXYZ()
    {
        // Coordinates are whole numbers from -100 to 99, converted to doubles.
        var xyz = new XYZ(this.random.Next(-100, 100), this.random.Next(-100, 100), this.random.Next(-100, 100));
        return xyz;
    }

    private double GetDouble()
    {
        return this.random.NextDouble();
    }

    private void EnvPointTest_Length()
    {
        var xyz = GetXYZ();
        var envPoint = xyz.ToEnvPoint();

        // Lengths of the same vector are compared within the tolerance.
        var xyzLength = xyz.GetLength();
        var envPointLength = envPoint.GetLength();

        if (Math.Abs(xyzLength - envPointLength) >= Tolerance)
        {
            throw new Exception("IsTheSame test failed");
        }
    }

    private void EnvPointTest_Negate()
    {
        var xyz = GetXYZ();
        var envPoint = xyz.ToEnvPoint();

        var xyz1 = xyz.Negate();
        var envPoint1 = envPoint.Negate();

        if (!this.Equals(xyz1, envPoint1))
        {
            throw new Exception("IsTheSame test failed");
        }
    }

    private void EnvPointTest_DistanceTo()
    {
        var xyz = GetXYZ();
        var xyz1 = GetXYZ();
        var envPoint = xyz.ToEnvPoint();
        var envPoint1 = xyz1.ToEnvPoint();

        // Distance between the same two points is computed by each type and compared.
        var xyzDistance = xyz.DistanceTo(xyz1);
        var envPointDistance = envPoint.DistanceTo(envPoint1);

        if (Math.Abs(xyzDistance - envPointDistance) >= Tolerance)
        {
            throw new Exception("IsTheSame test failed");
        }
    }

    private void EnvPointTest_Normalize()
    {
        var xyz = GetXYZ();
        var envPoint = xyz.ToEnvPoint();

        // Both normalized vectors are compared component by component.
        var xyz1 = xyz.Normalize();
        var envPoint1 = envPoint.Normalize();

        if (!this.Equals(xyz1, envPoint1))
        {
            throw new Exception("IsTheSame test failed");
        }
    }

    /// <summary>
    /// Holds no resources to release, so it does nothing.
    /// </summary>
    public void Cleanup()
    {
    }
}
