/*
 * Computes six points of a clothoid, whose tangent angle grows with the square of arc length, from
 * truncated series for x/s and y/s at each sampled length. GeneratePoints samples arc length in
 * fifths and scales both series values by the length; one NaN or infinite series value empties the
 * whole list.
 */
using System;
using System.Collections.Generic;
using g3;
using BralaVik.Common;

class ClothoidSpiral : SpiralBase
{
    /// <summary>
    /// Тип спирали (закон кривизны)
    /// </summary>
    public override SpiralType Kind => SpiralType.Clothoid;

    public ClothoidSpiral(double radius, double length)
    {
        Alpha = radius;
        Beta = length;
    }

    /// <summary>
    /// Вычисляет координаты каждого узла
    /// </summary>
    /// <returns>Список ординат для каждого узла</returns>
    public override IList<Vector2d> GeneratePoints()
    {
        var coordinatesList = new List<Vector2d>();
        var quantity = 5;
        // factor² = radius·length, and a = s²/(2·factor²) is the tangent angle at s; e.g. radius
        // 500 and length 100 give 0.1 rad at the end.
        var factor = Math.Sqrt(Beta * Alpha);

        for (var i = 0; i < quantity + 1; i++)
        {
            var x = i == quantity
                ? Beta
                : i * Beta / quantity;

            var a = Math.Pow(x, 2.0) / (2.0 * Math.Pow(factor, 2.0));

            var unitXOrdinate = CosineSeries(a);
            // An empty list gives callers fewer than two points, which GenerateSpiralCurve treats
            // as failure.
            if (!IsValid(unitXOrdinate)) return new List<Vector2d>();

            var unitYOrdinate = SineSeries(a);
            if (!IsValid(unitYOrdinate)) return new List<Vector2d>();

            // x = s·(1 − a²/10 + a⁴/216 − …) and y = s·(a/3 − a³/42 + …); in the example above the
            // end is about (99.90, 3.331).
            var coords = x * new Vector2d(unitXOrdinate, unitYOrdinate);

            coordinatesList.Add(coords);
        }

        return coordinatesList;
    }

    private bool IsValid(double value)
    {
        return !double.IsNaN(value) && !double.IsInfinity(value);
    }

    private double SineSeries(double a)
    {
        var precision = 1.0e-10;
        var result = a / 3.0;
        for (var i = 0; i < 5; i++)
        {
            // Term i is (−1)^(i+1)·a^(2i+3)/((2i+3)!·(4i+7)), i.e. 1/42 for a³ and 1/1320 for a⁵,
            // up to five terms after a/3.
            var power = (i + 1) * 2 + 1;
            var divider = 7 + 4 * i;
            var numerator = Math.Pow(a, power);
            var factorial = Factorial(power);
            var term = Math.Pow(-1.0, i + 1) * numerator / (factorial * divider);
            // Stops at the first term below 1e-10 without adding it.
            if (Math.Abs(term) < precision)
                return result;
            result += term;
        }

        return result;
    }

    private double CosineSeries(double a)
    {
        var precision = 1.0e-10;
        var result = 1.0;
        for (var i = 0; i < 5; i++)
        {
            // Term i is (−1)^(i+1)·a^(2i+2)/((2i+2)!·(4i+5)), i.e. 1/10 for a² and 1/216 for a⁴.
            var power = (i + 1) * 2;
            var divider = 5 + 4 * i;
            var numerator = Math.Pow(a, power);
            var factorial = Factorial(power);
            var term = Math.Pow(-1.0, i + 1) * numerator / (factorial * divider);
            if (Math.Abs(term) < precision)
                return result;
            result += term;
        }

        return result;
    }
}
