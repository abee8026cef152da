/*
 * Traces a spiral by treating GetAngle as the heading at distance l along the curve and
 * integrating the cosine and sine of that heading to get x and y. GetPoints splits Beta into equal
 * steps, and for each step Integrate refines a sampled sum over just that step. The coordinates
 * therefore build up from the origin one step at a time. Alpha (given as radius) and Beta both
 * enter every heading evaluation.
 */
using System;
using System.Collections.Generic;
using g3;
using BralaVik.Common;

// <summary>
// Clothoid implemented by stepwise numeric integration of its angle.
// </summary>

internal class ClothoidSpiral2 : SpiralBase
{
    public override SpiralType Kind => (SpiralType)ResourceTables.GetInt32(12);

    public ClothoidSpiral2(double radius, double length) : base()
    {
        this.Alpha = radius;
        this.Beta = length;
    }

    // <summary>
    // Here we generate the Cartesian coordinates of the points in 2 dimensions.
    // </summary> 
    public override IList<Vector2d> GeneratePoints()
    {
        int totalItterations = ResourceTables.GetInt32(5);
        return GetPoints(Alpha, Beta, totalItterations);
    }

    /// <summary>
    /// Each point is the running sum of the integrals over each span from lPrevious to l, so error
    /// in one step carries into every later point; lPrevious must be updated after each addition,
    /// as at the end of the loop.
    /// </summary>
    private IList<Vector2d> GetPoints(double radius, double length, int totalItterations)
    {
        List<Vector2d> points = new List<Vector2d>();
        points.Add(Vector2d.Zero);

        double x = ResourceTables.GetDouble(5);
        double y = ResourceTables.GetDouble(5);
        double lPrevious = ResourceTables.GetDouble(5);

        for (int itteration = ResourceTables.GetInt32(1); itteration < totalItterations + ResourceTables.GetInt32(1); itteration += ResourceTables.GetInt32(1))
        {
            // The final step uses length directly, so the last point lands exactly at the full
            // length rather than on a rounded product.
            var l = itteration == totalItterations ? length : itteration * length / totalItterations;
            var deltaX = Integrate(radius, length, l, lPrevious, CosTerm);
            var deltaY = Integrate(radius, length, l, lPrevious, SinTerm);
            x = x + deltaX;
            y = y + deltaY;
            points.Add(new Vector2d(x, y));
            lPrevious = l;
        }

        return points;
    }

    /// <summary>
    /// Refines a sum of term values at N sample positions, multiplying N by a table factor each
    /// round. It stops when two consecutive results agree within the relative tolerance or the
    /// round cap is passed; either way the latest sum is returned.
    /// </summary>
    private double Integrate(double radius, double length, double lEnd, double lStart, Func<double, double, double, double> term)
    {
        int N = ResourceTables.GetInt32(6);
        double oldI = ResourceTables.GetDouble(5);
        int i = ResourceTables.GetInt32(0);

        while (true)
        {
            double valI = ResourceTables.GetDouble(5);
            double h = (lEnd - lStart) / N;

            for (int j = ResourceTables.GetInt32(0); j < N; j += ResourceTables.GetInt32(1))
            {
                // Each sample sits a fixed fraction, from the table, of the way into its
                // subinterval of width h.
                double l = lStart + h * ResourceTables.GetDouble(4) + j * h;
                valI += h * term(l, radius, length);
            }

            i += ResourceTables.GetInt32(1);

            // The change is divided by valI, so a sum of zero gives NaN or infinity and fails this
            // test; the loop then ends only through the round cap.
            if ((Math.Abs(valI - oldI) / valI) < ResourceTables.GetDouble(19))
            {
                return valI;
            }

            if (i > ResourceTables.GetInt32(7))
            {
                return valI;
            }

            oldI = valI;
            N = N * ResourceTables.GetInt32(2);
        }
    }

    private double CosTerm(double l, double radius, double length)
    {
        double angle = GetAngle(l, radius, length);
        return Math.Cos(angle);
    }

    private double SinTerm(double l, double radius, double length)
    {
        double angle = GetAngle(l, radius, length);
        return Math.Sin(angle);
    }

    /// <summary>
    /// The heading at distance l is a power term in l plus a cosine correction in l/length, both
    /// divided by radius, so a zero radius or length gives non-finite angles.
    /// </summary>
    private double GetAngle(double l, double radius, double length)
    {
        var squarePower = ResourceTables.GetDouble(9);
        var first = Math.Pow(l, squarePower) / (squarePower * radius * length);
        var second = length / (ResourceTables.GetDouble(13) * Math.Pow(ResourceTables.GetDouble(26), squarePower) * radius) * (Math.Cos(ResourceTables.GetDouble(28) * l / length) - ResourceTables.GetDouble(7));
        return first + second;
    }
}
