/*
 * Computes nine points of a spiral whose tangent angle is theta(s) = s³/(r·L²) − s⁴/(2·r·L³), with
 * r the radius and L the length. x = ∫cos theta and y = ∫sin theta are summed as power series term
 * by term. GeneratePoints samples arc length in eighths. GetAbscissa and GetOrdinate add series
 * terms until one drops below 1e-12, and each term expands a power of theta binomially and
 * integrates it in closed form.
 */
using System;
using System.Collections.Generic;
using BralaVik.Common;
using g3;

class BlossSpiral : SpiralBase
{
    public override SpiralType Kind => SpiralType.Bloss;

    public BlossSpiral(double radius, double length)
    {
        Alpha = radius;
        Beta = length;
    }

    public override IList<Vector2d> GeneratePoints()
    {
        var coordinatesList = new List<Vector2d>();
        // spiralFactor makes 3·spiralFactor³ = r·L² and imprintFactor makes 4·imprintFactor⁴ =
        // 2·r·L³; these are the denominators of the two parts of theta used in Ordinate and
        // Abscissa.
        var spiralFactor = Math.Pow(Alpha * Math.Pow(Beta, 2.0) / 3.0, 1.0 / 3.0);
        var imprintFactor = Math.Pow(Alpha * Math.Pow(Beta, 3.0) / 2.0, 0.25);
        var quantity = 8;
        for (var i = 0; i < quantity + 1; i++)
        {
            // The last sample is exactly the length; the first, at zero, gives (0, 0) because
            // every power of a zero length vanishes and the series stops at its first term.
            var currentLength = i == quantity
                ? Beta
                : i * Beta / quantity;

            var x2 = GetAbscissa(currentLength, spiralFactor, imprintFactor);
            var y2 = GetOrdinate(currentLength, spiralFactor, imprintFactor);

            var point = new Vector2d(x2, y2);
            coordinatesList.Add(point);
        }

        return coordinatesList;
    }

    private double GetOrdinate(double length, double factor, double stroke)
    {
        var result = 0.0;
        var i = 0;
        while (true)
        {
            var term = OrdinateTerm(i, length, factor, stroke);
            i += 1;
            // The term that falls below the threshold is still added before returning.
            if (Math.Abs(term) < 1.0e-12)
                return result + term;
            result += term;
        }
    }

    private double OrdinateTerm(int number, double length, double factor, double stroke)
    {
        // Coefficient (−1)^n/(2n+1)! of the sine series, applied to the integrated power
        // theta^(2n+1).
        var phi = Math.Pow(-1.0, number) / Factorial(2 * number + 1);
        return phi * Ordinate(number, length, factor, stroke);
    }

    private double Ordinate(int number, double length, double factor, double stroke)
    {
        var result = 0.0;
        // Expands (a − b)^(2n+1) with a = s³/(3·factor³) and b = s⁴/(4·stroke⁴); the k-th term is
        // a power s^(6n+3+k), whose integral from zero has exponent 6n+k+4 and the same number as
        // divisor.
        for (var k = 0; k <= 2 * number + 1; k++)
        {
            var sign = Math.Pow(-1.0, k) / (6.0 * number + k + 4.0);
            var binomial = Factorial(2 * number + 1) / (Factorial(k) * Factorial(2 * number + 1 - k));
            var subtrahend = Math.Pow(length, 6.0 * number + k + 4.0) /
                             (Math.Pow(3.0 * Math.Pow(factor, 3.0), 2.0 * number + 1.0 - k) *
                              Math.Pow(4.0 * Math.Pow(stroke, 4.0), k));
            result += sign * binomial * subtrahend;
        }

        return result;
    }

    private double GetAbscissa(double length, double factor, double stroke)
    {
        var result = 0.0;
        var i = 0;
        while (true)
        {
            var term = AbscissaTerm(i, length, factor, stroke);
            i += 1;
            if (Math.Abs(term) < 1.0e-12)
                return result + term;
            result += term;
        }
    }

    private double AbscissaTerm(int number, double length, double factor, double stroke)
    {
        // Cosine-series coefficient (−1)^n/(2n)!; for n = 0 Abscissa returns the length itself,
        // the leading x ≈ s.
        var phi = Math.Pow(-1.0, number) / Factorial(2 * number);
        return phi * Abscissa(number, length, factor, stroke);
    }

    private double Abscissa(int number, double length, double factor, double stroke)
    {
        var result = 0.0;
        for (var k = 0; k <= 2 * number; k++)
        {
            // Same expansion for theta^(2n); here the integrated exponent is 6n+k+1.
            var sign = Math.Pow(-1.0, k) / (6.0 * number + k + 1.0);
            var binomial = Factorial(2 * number) / (Factorial(k) * Factorial(2 * number - k));
            var subtrahend = Math.Pow(length, 6.0 * number + k + 1.0) /
                             (Math.Pow(3.0 * Math.Pow(factor, 3.0), 2 * number - k) *
                              Math.Pow(4.0 * Math.Pow(stroke, 4.0), k));
            result += sign * binomial * subtrahend;
        }

        return result;
    }
}
