using System;
using System.Collections.Generic;
using System.Linq;
using BralaVik.Common;
using BralaVik.Curves.Spirals;
using g3;

/// <summary>
/// Cubic y = x³/(6RL); _maxLength is never assigned, so the end abscissa is always found by
/// bisection on spline length.
/// </summary>
class JapaneseCubicSpiral : SpiralBase
{
    private readonly double? _maxLength;
    public override SpiralType Kind => SpiralType.JapaneseCubic;

    public JapaneseCubicSpiral(double radius, double length)
    {
        Alpha = radius;
        Beta = length;
    }

    public override IList<Vector2d> GeneratePoints() => _maxLength.HasValue
        ? CalculateOrdinatesByRadius(_maxLength, Alpha)
        : CalculateOrdinatesByLength(Alpha, Beta);

    /// <summary>
    /// Вычисляет координаты каждого узла по длине
    /// </summary>
    /// <param name="radius">Радиус</param>
    /// <param name="length">Длина спирали</param>
    /// <returns></returns>
    private IList<Vector2d> CalculateOrdinatesByLength(double? radius, double length)
    {
        // The end abscissa lies between zero and length, since the spline is never shorter than
        // its end abscissa.
        var lowerBorder = 0.0;
        var higherBorder = length;

        // Bisect until the spline length matches within 1e-10 or the range can no longer be
        // halved; the last ordinates are then the closest fit.
        IList<Vector2d> ordinates = new List<Vector2d>();
        for (var calculatedLength = (lowerBorder + higherBorder) * 0.5;
             calculatedLength > lowerBorder && calculatedLength < higherBorder;
             calculatedLength = (lowerBorder + higherBorder) * 0.5)
        {
            ordinates = CalculateOrdinatesByRadius(calculatedLength, radius);
            var spline = BuildCurve(ordinates);

            if (spline == null) return new List<Vector2d>();

            var splineLength = spline.ArcLength;
            if (Math.Abs(splineLength - length) < 1.0e-10)
                return ordinates;
            
            if (splineLength > length)
                higherBorder = calculatedLength;
            else
                lowerBorder = calculatedLength;
        }

        return ordinates;
    }

    private HermiteSpline2d BuildCurve(IList<Vector2d> pointToCross)
    {
        try
        {
            if (pointToCross.Count < 2) return null;
            return new HermiteSpline2d(pointToCross.ToArray(), false);
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Вычисляет координаты каждого узла по радиусу
    /// </summary>
    /// <param name="length">Длина спирали</param>
    /// <param name="radius">Радиус</param>
    /// <returns></returns>
    private IList<Vector2d> CalculateOrdinatesByRadius(double? length, double? radius)
    {
        var resultOrdinatesList = new List<Vector2d>();

        const int quantity = 5;
        // For example R=100, x end 50 gives factor 1/30000 and an end ordinate of 125000/30000,
        // about 4.17.
        var factor = 1.0 / (6.0 * radius.Value * length.Value);

        for (int i = 0; i < quantity + 1; i++)
        {
            var xOrdinate = i == quantity ? length.Value : i * length.Value / quantity;

            var yOrdinate = factor * Math.Pow(xOrdinate, 3.0);

            resultOrdinatesList.Add(new Vector2d(xOrdinate, yOrdinate));
        }

        return resultOrdinatesList;
    }
}
