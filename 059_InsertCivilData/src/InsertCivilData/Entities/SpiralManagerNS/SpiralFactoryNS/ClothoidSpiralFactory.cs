/*
 * Generates a clothoid transition spiral as 101 points in a local plane from the radius and length
 * read by the base class, returning an empty list if either is missing. Each point is the arc
 * length l times truncated power series in the tangent angle.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Autodesk.Revit.DB;
using InsertCivilData.IoC;
using InsertCivilData.Entities.XmlNodeValuesExtractorNS;
using InsertCivilData.Entities.XmlCoordinateTransformerNS;

// ReSharper disable StringLiteralTypo

namespace InsertCivilData.Entities.SpiralManagerNS.SpiralFactoryNS;

internal class ClothoidSpiralFactory:SpiralFactory
{
    public ClothoidSpiralFactory(XmlNode spiralNode)
    {
        _node = spiralNode;
        _extractor = IoCContainer.ResolveMain<IXmlNodeValuesExtractor>();
        _coordinateTransformer = IoCContainer.ResolveMain<IXmlCoordinateTransformer>();
    }

    protected override IList<XYZ> GetIniPoints()
    {
        var points = new List<XYZ>();
        var radius = GetRadius();
        if (radius == null) return points;
        var length = GetLength();
        if (length == null) return points;
        const int n = 100;
        // A² = L·R is the clothoid parameter, and t = l²/(2A²) is the tangent angle at l. For R =
        // 100 and L = 50, A² = 5000 and t at the end is 0.25 = L/(2R), which gives x ≈ 49.69 and y
        // ≈ 4.15.
        var a = Math.Sqrt(length.Value * radius.Value);
        for (var i = 0; i < n + 1; i++)
        {
            // The last sample takes the full length exactly, so rounding in i·L/n cannot stop
            // short.
            var l = i == n ? length.Value : i * length.Value / n;
            var t = Math.Pow(l, 2)/(2*Math.Pow(a, 2));
            var x = GetX(t);
            var y = GetY(t);
            var pnt = l * new XYZ(x, y, 0);
            points.Add(pnt);
        }

        return points;
    }

    /// <summary>
    /// y/l = t/3 − t³/42 + t⁵/1320 − …, where term n has power 2n+3 and divisor (2n+3)!·(4n+7). A
    /// term smaller than 1e-5 ends the sum without being added, and at most 100 terms are tried.
    /// </summary>
    private double GetY(double t)
    {
        var epsilon = 0.00001;
        var curRes = t / 3;
        for (var n = 0; n < 100; n++)
        {
            var pow = (n + 1) * 2 + 1;
            var div = 7 + 4 * n;
            var num = Math.Pow(t, pow);
            var num1 = GetFactorial(pow);
            var add = Math.Pow(-1, n + 1) * num / (num1 * div);
            if (Math.Abs(add) < epsilon)
            {
                return curRes;
            }

            curRes += add;
        }

        return curRes;
    }

    /// <summary>
    /// x/l = 1 − t²/10 + t⁴/216 − …, where term n has power 2n+2 and divisor (2n+2)!·(4n+5); it
    /// stops by the same rule as GetY.
    /// </summary>
    private double GetX(double t)
    {
        var epsilon = 0.00001;
        var curRes = 1.0;
        for (var n = 0; n < 100; n++)
        {
            var pow = (n + 1) * 2;
            var div = 5 + 4 * n;
            var num = Math.Pow(t, pow);
            var num1 = GetFactorial(pow);
            var add = Math.Pow(-1, n + 1) * num / (num1 * div);
            if (Math.Abs(add) < epsilon)
            {
                return curRes;
            }

            curRes += add;
        }

        return curRes;
    }
}
