using System;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class Circumcircle
{
    private readonly EnvPoint circumcenter;
    private readonly double circumradius;

    public Circumcircle(EnvPoint a, EnvPoint b, EnvPoint c)
    {
        var abX = b.X - a.X;
        var abY = b.Y - a.Y;
        var acX = c.X - a.X;
        var acY = c.Y - a.Y;
        var abD = (abX * (a.X + b.X)) + (abY * (a.Y + b.Y));
        var acD = (acX * (a.X + c.X)) + (acY * (a.Y + c.Y));
        // Twice the cross product of AB and BC; it is zero when the three points are collinear.
        var d = 2 * ((abX * (c.Y - b.Y)) - (abY * (c.X - b.X)));
        // For near-collinear points there is no finite circle, so the centre stays null and the
        // radius stays 0.
        if (Math.Abs(d) < 1e-10)
        {
            return;
        }

        var centerX = ((acY * abD) - (abY * acD)) / d;
        var centerY = ((abX * acD) - (acX * abD)) / d;
        circumcenter = new EnvPoint(centerX, centerY, 0);
        // The radius is measured in XY only, ignoring the points' elevation.
        circumradius = Math.Sqrt(((centerX - a.X) * (centerX - a.X)) + ((centerY - a.Y) * (centerY - a.Y)));
    }

    public EnvPoint GetCenter()
    {
        return circumcenter;
    }

    public double GetRadius()
    {
        return circumradius;
    }
}
