/*
 * Builds the local points of a cubic parabola spiral y = x³/(6RL) from an XML alignment node or
 * from a given radius and length. The end abscissa comes from the node's LongLength attribute.
 * When that attribute is absent, it is solved numerically: arc length is integrated for x from 0
 * to 2L, the (x, arc length) samples are fitted with a Hermite spline, and the spline is cut by
 * the horizontal line at height L. GetIniPoints then samples the curve from 0 to that abscissa,
 * and the base class places the points.
 */
using Autodesk.Revit.DB;
using InsertCivilData.Common;
using InsertCivilData.Entities.MultiCurveNS;
using InsertCivilData.IoC;
using InsertCivilData.TransitionCreationFactoryNS;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace InsertCivilData.Entities.SpiralManagerNS.SpiralFactoryNS;

internal class CubicParabolaSpiralFactory : SpiralFactory
{
    /// <summary>
    /// End abscissa of the curve. It is null when the radius or length is missing, and then
    /// GetIniPoints returns no points.
    /// </summary>
    private readonly double? _totalX;
    private double _k;

    public CubicParabolaSpiralFactory(XmlNode node)
        : base(node)
    {
        _radius = GetRadius();
        // A missing radius leaves length and end abscissa null, so AreParametersValid fails and no
        // points are produced.
        if (_radius == null)
        {
            return;
        }

        _length = GetLength();
        if (_length == null)
        {
            return;
        }

        // A LongLength attribute takes precedence, so CalculateTotalX only runs when that
        // attribute is absent.
        _totalX = GetTotalX() ?? CalculateTotalX();
    }

    /// <summary>
    /// Used without an XML node, so the base node field stays null.
    /// </summary>
    public CubicParabolaSpiralFactory(double radius, double length)
    {
        _radius = radius;
        _length = length;
        _totalX = CalculateTotalX();
    }

    public override SpiralType SpiralType => SpiralType.CubicParabola;

    private double? CalculateTotalX()
    {
        if (_radius is null || _length is null)
        {
            return null;
        }

        // Since y' = 3kx², the integrand in CalculateValue is sqrt(1 + y'²), and its integral from
        // 0 to x is the arc length up to x.
        _k = 1 / (6 * _radius.Value * _length.Value);
        List<XYZ> points = new();
        // Arc length is never less than x, so height L is reached at some x ≤ L, inside the
        // sampled range of 0 to 2L in 100 steps.
        var l = 2 * _length.Value;
        var n = 100;
        double x;
        double y;
        var d = l / n;
        for (var i = 0; i < n + 1; i++)
        {
            x = i * d;
            y = CalculateIntegral(0, x, CalculateValue);
            points.Add(new XYZ(x, y, 0));
        }

        var hermiteSpline = CreateHermite(points);
        if (hermiteSpline is null)
        {
            return null;
        }

        // Horizontal line y = L. Its crossing with the spline is where arc length equals the
        // spiral length.
        var lineX = Line.CreateUnbound(new XYZ(0, _length.Value, 0), XYZ.BasisX);
        var setComparisonResults = hermiteSpline.Intersect(lineX, out var intersectionResultArray);

        if (!setComparisonResults.Equals(SetComparisonResult.Overlap))
        {
            return null;
        }

        return intersectionResultArray[0].XYZPoint.X;
    }

    /// <summary>
    /// Returns sqrt(1 + 9k²x⁴), the arc length element of y = kx³.
    /// </summary>
    private double CalculateValue(double param)
    {
        return Math.Pow(1 + (9 * Math.Pow(_k, 2) * Math.Pow(param, 4)), 0.5);
    }

    private Curve CreateHermite(List<XYZ> points)
    {
        try
        {
            return HermiteSpline.Create(points, false);
        }
        catch
        {
            return null;
        }
    }

    public override IList<XYZ> GetIniPoints()
    {
        List<XYZ> result = new();
        if (!AreParametersValid())
        {
            return result;
        }

        int countPoints = 1000;
        double x;
        var k = 1 / (6 * _radius.Value * _length.Value);
        for (var i = 0; i < countPoints + 1; i++)
        {
            // The last sample is set to the end abscissa exactly instead of being computed as i *
            // total / count.
            x = i == countPoints ? _totalX.Value : i * _totalX.Value / countPoints;
            var y = k * Math.Pow(x, 3);
            var xyz = new XYZ(x, y, 0);
            result.Add(xyz);
        }

        return result;
    }

    private bool AreParametersValid()
    {
        return _radius.HasValue && _length.HasValue && _totalX.HasValue;
    }

    /// <summary>
    /// Midpoint rule that starts with 50 strips and doubles them until the relative change between
    /// passes is below 1e-5 or 11 passes have run. A positive first result is compared with 0,
    /// which gives a ratio of 1, so a second pass runs. For endValue = 0 the ratio is 0/0 = NaN, so
    /// all 11 passes run before 0 is returned.
    /// </summary>
    private double CalculateIntegral(
        double startValue,
        double endValue,
        Func<double, double> func)
    {
        double integral;
        var n = 50;
        double h;
        var lastIntegral = 0.0;
        var count = 0;
        while (true)
        {
            integral = 0.0;
            h = (endValue - startValue) / n;
            for (var i = 0; i < n; i++)
            {
                var x = startValue + (h * 0.5) + (i * h);
                integral += h * func(x);
            }

            count++;
            if (Math.Abs(integral - lastIntegral) / integral < 1.0E-5)
            {
                return integral;
            }

            if (count > 10)
            {
                return integral;
            }

            lastIntegral = integral;
            n *= 2;
        }
    }
}
