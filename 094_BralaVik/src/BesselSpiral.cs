/*
 * Builds a sampled curve for a spiral whose two parameters are kept as Alpha (given as radius) and
 * Beta (given as length). GeneratePoints first corrects Beta into a total extent with
 * GetDeltaAngle. It then steps evenly through that extent, and for each step GetL turns the
 * fraction reached into the second coordinate. The returned list starts at the origin.
 */
using System;
using System.Collections.Generic;
using g3;
using BralaVik.Common;

internal class BesselSpiral : SpiralBase
{
    public override SpiralType Kind => (SpiralType)ResourceTables.GetInt32(10);

    public BesselSpiral(double radius, double length) : base()
    {
        this.Alpha = radius;
        this.Beta = length;
    }

    public override IList<Vector2d> GeneratePoints()
    {
        var totalArcAngle = GetDeltaAngle(Beta, Alpha);

        List<Vector2d> points = new List<Vector2d>();
        points.Add(Vector2d.Zero);

        // segments is the same list object as points, not a copy, so returning it returns every
        // point added in the loop.
        var segments = points;
        var totalItterations = ResourceTables.GetInt32(5);
        var dl = totalArcAngle / totalItterations;

        for (int itteration = ResourceTables.GetInt32(0); itteration < totalItterations; itteration += ResourceTables.GetInt32(1))
        {
            // The final pass takes totalArcAngle itself instead of a multiple of dl, so rounding
            // in dl cannot leave the last point short of the end; a zero total makes lRatio
            // non-finite.
            var l = itteration == totalItterations - ResourceTables.GetInt32(1) ? totalArcAngle : dl * (itteration + ResourceTables.GetInt32(1));
            var lRatio = l / totalArcAngle;
            var L = GetL(lRatio, Alpha, totalArcAngle);
            points.Add(new Vector2d(l, L));
        }

        return segments;
    }

    private double GetL(double lRatio, double radius, double totalAngle)
    {
        var squarePower = ResourceTables.GetDouble(9);
        var angleFactor = ResourceTables.GetDouble(26);
        var cosineTerm = (ResourceTables.GetDouble(7) - Math.Cos(lRatio * angleFactor)) / (squarePower * Math.Pow(angleFactor, squarePower));
        // The shape depends only on the fraction lRatio; totalAngle and radius only scale it, by
        // totalAngle raised to the table power and divided by radius.
        var result = Math.Pow(totalAngle, squarePower) / radius * (ResourceTables.GetDouble(21) * Math.Pow(lRatio, squarePower) - cosineTerm);
        return result;
    }

    private double GetDeltaAngle(double length, double radius)
    {
        var squarePower = ResourceTables.GetDouble(9);
        var angleFactor = ResourceTables.GetDouble(26);
        // factor is built from table constants alone, so it is the same for every spiral; only the
        // length and radius term it multiplies varies.
        var factor = (squarePower * Math.Pow(angleFactor, squarePower) - ResourceTables.GetDouble(23)) / (ResourceTables.GetDouble(27) * Math.Pow(angleFactor, squarePower));
        var result = length - factor * Math.Pow(length, ResourceTables.GetDouble(10)) / Math.Pow(radius, squarePower);
        return result;
    }
}
