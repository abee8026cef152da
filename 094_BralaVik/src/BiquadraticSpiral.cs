/*
 * Computes six plane points of a spiral whose curvature rises from zero to 1/radius along its
 * length by a piecewise quadratic law. Each point is the previous one plus the midpoint-rule
 * integrals of cos and sin of the tangent angle over one fifth of the length. Each value of those
 * integrands integrates curvature again from zero, so the angle is rebuilt from scratch at every
 * sample.
 */
using System;
using System.Collections.Generic;
using BralaVik.Common;
using g3;

class BiquadraticSpiral : SpiralBase
{
    public override SpiralType Kind => SpiralType.Biquadratic;

    /// <summary>
    /// Alpha takes the radius and Beta the length; GeneratePoints reads them back from there.
    /// </summary>
    public BiquadraticSpiral(double radius, double length)
    { 
        Alpha = radius;
        Beta = length;
    }

    public override IList<Vector2d> GeneratePoints()
    {
        // Five equal steps of arc length give six points, the first being the origin.
        var quantity = 5;
        return CalculateOrdinatesByLength(Alpha, Beta, quantity);
    }

    /// <summary>
    /// Вычисляет координаты каждого узла
    /// </summary>
    /// <param name="radius">Радиус</param>
    /// <param name="length">Длина спирали</param>
    /// <param name="count">Количество узлов</param>
    /// <returns></returns>
    private IList<Vector2d> CalculateOrdinatesByLength(double radius, double length, int count)
    {
        // The spiral starts at the origin heading along +x, matching the angle integral that
        // starts at zero.
        var result = new List<Vector2d> { Vector2d.Zero };

        var previousX = 0.0;
        var previousY = 0.0;
        var previousCurveCoordinate = 0.0;

        for (var index = 1; index < count + 1; index += 1)
        {
            // The last node uses length itself so that rounding in index * length / count cannot
            // leave the end short; e.g. length 100 gives nodes at 20, 40, 60, 80 and 100.
            var endX = index == count
                ? length
                : index * length / count;

            // Only the stretch from the previous node to endX is integrated and then added, so x
            // and y accumulate node by node.
            var dx = IntegrateMidpoint(radius, length, endX, previousCurveCoordinate, XDerivativeFormula);
            var dy = IntegrateMidpoint(radius, length, endX, previousCurveCoordinate, YDerivativeFormula);

            var newX = previousX + dx;
            var newY = previousY + dy;

            result.Add(new Vector2d(newX, newY));

            previousX = newX;
            previousY = newY;
            previousCurveCoordinate = endX;
        }

        return result;
    }

    /// <summary>
    /// Интегрирование методом средних прямоугольников с удвоением числа шагов
    /// </summary>
    private double IntegrateMidpoint(double radius, double length, double endX, double startX, Func<double, double, double, double> function)
    {
        // Starts with 6 midpoint rectangles and doubles them on each pass.
        var face = 6;
        var previousIntegral = 0.0;
        var i = 0;

        while (true)
        {
            var integral = 0.0;
            var dam = (endX - startX) / face;

            for (var j = 0; j < face; j++)
            {
                var center = startX + dam * 0.5 + j * dam;
                integral += dam * function(center, radius, length);
            }

            i += 1;
            if (Math.Abs(integral - previousIntegral) / integral < 1.0e-10)
                return integral;
            // After eight passes (6 up to 768 rectangles) the latest estimate is returned whether
            // or not it has settled.
            if (i > 7)
                return integral;

            previousIntegral = integral;
            face *= 2;
        }
    }

    /// <summary>
    /// Формула производной функции по X
    /// </summary>
    /// <param name="x">Переменная</param>
    /// <param name="r">Радиус</param>
    /// <param name="l">Длина для вычислений</param>
    /// <returns></returns>
    private double XDerivativeFormula(double x, double r, double l)
    {
        // The tangent angle at x comes from its own integration from zero, so each outer integrand
        // value costs up to eight inner passes.
        var angle = IntegrateAngle(x, r, l);
        return Math.Cos(angle);
    }

    /// <summary>
    /// Угол поворота касательной на заданной длине
    /// </summary>
    /// <param name="x">Переменная</param>
    /// <param name="r">Радиус</param>
    /// <param name="l">Длина для вычислений</param>
    /// <returns></returns>
    private double IntegrateAngle(double x, double r, double l)
    {
        var face = 6;
        var previousIntegral = 0.0;
        var i = 0;

        while (true)
        {
            var integral = 0.0;
            // Integrates curvature from 0 to x, which gives the tangent angle at x.
            var dam = x / face;

            for (var j = 0; j < face; j++)
            {
                var center = dam * 0.5 + j * dam;
                integral += dam * CurvatureFormula(center, r, l);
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

    /// <summary>
    /// Кривизна спирали
    /// </summary>
    private double CurvatureFormula(double x, double r, double l)
    {
        // Both halves give 1/(2r) at x = l/2, and the second reaches 1/r at x = l; e.g. r = 500
        // and l = 100 give 0.001 at the midpoint and 0.002 at the end.
        return x < l * 0.5 ? FirstHalfCurvature(x, r, l) : SecondHalfCurvature(x, r, l);
    }

    private double SecondHalfCurvature(double x, double r, double l)
    {
        return (4.0 * l * x - Math.Pow(l, 2.0) - 2.0 * Math.Pow(x, 2.0)) / (r * Math.Pow(l, 2.0));
    }

    private double FirstHalfCurvature(double x, double r, double l)
    {
        return 2.0 * Math.Pow(x, 2.0) / (r * Math.Pow(l, 2.0));
    }


    /// <summary>
    /// Формула производной функции по Y
    /// </summary>
    /// <param name="x">Переменная</param>
    /// <param name="r">Радиус</param>
    /// <param name="l">Длина для вычислений</param>
    /// <returns></returns>
    private double YDerivativeFormula(double x, double r, double l)
    {
        // Uses the same angle as the X derivative; its sine is the y part of the unit tangent.
        var angle = IntegrateAngle(x, r, l);
        return Math.Sin(angle);
    }
}
