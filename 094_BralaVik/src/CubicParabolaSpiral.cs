/*
 * Computes nine points of the cubic parabola y = x³/(6·radius·length), sampled evenly in x up to
 * the abscissa where its arc length equals the spiral length. The constructor finds that abscissa
 * once: it integrates arc length at six x values from zero to twice the length, joins them into a
 * polyline and intersects that with a horizontal line at the height of the length. GetMaxStroke
 * sets _factor first, because LengthFunction reads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using g3;
using BralaVik.Common;
using BralaVik.Curves.Spirals;
using BralaVik.Tools;

class CubicParabolaSpiral : SpiralBase
{
    /// <summary>
    /// End abscissa found by the constructor, or null when no crossing is found.
    /// </summary>
    private readonly double? _maxStroke;
    private double _factor;

    public override SpiralType Kind => SpiralType.CubicParabola;

    public CubicParabolaSpiral(double radius, double length)
    {
        Alpha = radius;
        Beta = length;
        _maxStroke = GetMaxStroke();
    }

    /// <summary>
    /// Вычисляет абсциссу, на которой длина параболы достигает длины спирали
    /// </summary>
    /// <returns>Абсцисса или null, если пересечение не найдено</returns>
    private double? GetMaxStroke()
    {
        _factor = 1.0 / (6.0 * Alpha * Beta);

        var points = new List<Vector2d>();
        // Arc length is at least x, so it already reaches the length by x = length and the
        // crossing lies in the first half of the range; e.g. length 100 samples x = 0, 40, 80,
        // 120, 160, 200.
        var maxPoint = 2.0 * Beta;
        var quantity = 5;
        var step = maxPoint / quantity;

        for (var i = 0; i < quantity + 1; i++)
        {
            var x = i * step;
            // Each sample integrates from zero again instead of adding to the previous one.
            var y = IntegrateFunction(0.0, x, LengthFunction);
            points.Add(new Vector2d(x, y));
        }

        var spline = BuildCurve(points);
        if (spline == null) return null;

        // Horizontal ray at height L going in +x; where it crosses the length-over-x polyline
        // gives the abscissa whose arc length is L.
        var abscissa = new Segment2d(new Vector2d(0.0, Beta),
            new Vector2d(CurveIntesections.InfinityValue, Beta));

        // Only the spline's points are used, as straight segments between consecutive ones, so the
        // crossing is a linear interpolation between samples.
        var segments = Enumerable.Range(0, spline.PointsCount - 1).Select(index => new Segment2d(spline.Points[index],
            spline.Points[index + 1])).ToList();

        foreach (var segment in segments)
        {
            if (CurveIntesections.BoundLinesIntersection(abscissa, segment, out var intersection))
                return intersection.x;
        }

        return null;
    }

    private double LengthFunction(double x)
    {
        // sqrt(1 + y'²) with y' = 3·_factor·x².
        return Math.Pow(1.0 + 9.0 * Math.Pow(_factor, 2.0) * Math.Pow(x, 4.0), 0.5);
    }

    private HermiteSpline2d BuildCurve(List<Vector2d> pointToCross)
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

    public override IList<Vector2d> GeneratePoints()
    {
        var resultOrdinatesList = new List<Vector2d>();
        const int quantity = 8;
        var factor = 1.0 / (6.0 * Alpha * Beta);

        for (var i = 0; i < quantity + 1; i++)
        {
            // The last x is exactly _maxStroke so that rounding cannot shift the final point.
            var xOrdinate = i == quantity ? _maxStroke.Value : i * _maxStroke.Value / quantity;

            var yOrdinate = factor * Math.Pow(xOrdinate, 3.0);

            var point = new Vector2d(xOrdinate, yOrdinate);
            resultOrdinatesList.Add(point);
        }

        return resultOrdinatesList;
    }

    private double IntegrateFunction(double x1, double x2, Func<double, double> function)
    {
        // Midpoint rule from 6 rectangles, doubling each pass, until the relative change is under
        // 1e-10 or eight passes are done.
        var face = 6;
        var previousIntegral = 0.0;
        var i = 0;

        while (true)
        {
            var integral = 0.0;
            var step = (x2 - x1) / face;

            for (var j = 0; j < face; j++)
            {
                var center = x1 + step * 0.5 + j * step;
                integral += step * function(center);
            }

            i += 1;
            if (Math.Abs(integral - previousIntegral) / integral < 1.0e-10)
                return integral;
            if (i > 7)
                return integral;

            previousIntegral = integral;
            face *= 2;
        }
    }
}
