namespace PlantingFamilyManager; // the tool's own global classes: other parts hold global classes of the same names
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Autodesk.Revit.UI;
using g3;
using Newtonsoft.Json;

/// <summary>
/// Keeps a running 2D bounding box, which Reset sets back to empty.
/// </summary>
internal sealed class PolygonPointGenerator
{
    private readonly Random random;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private BoundingBox2d state;

    public PolygonPointGenerator()
    {
        this.random = new Random();
        this.SetState(BoundingBox2d.Empty());
    }

    public BoundingBox2d GetState()
    {
        return this.state;
    }

    private void SetState(BoundingBox2d a)
    {
        this.state = a;
    }

    public void Reset()
    {
        this.SetState(BoundingBox2d.Empty());
    }

    /// <summary>
    /// Area-weighted centroid of the outer loop only; holes are ignored. The shoelace sum num is
    /// twice the signed area. For the unit square (0,0),(1,0),(1,1),(0,1), num = 2, so x = 3/6 =
    /// 0.5.
    /// </summary>
    private Vector2d GetCentroid(GeneralPolygon2d a)
    {
        Polygon2d outer = a.Outer;
        double num = 0.0;
        int index = 0;
        int vertexCount = outer.VertexCount;
        while (true)
        {
            int num2 = index;
            int num3 = vertexCount - 1;
            if (num2 > num3)
            {
                break;
            }
            Vector2d vector2d = outer[index];
            Vector2d vector2d2 = outer[(index + 1) % vertexCount];
            double num4 = vector2d.x * vector2d2.y - (double)vector2d2.x * (double)vector2d.y;
            num += num4;
            index++;
        }
        Vector2d result;
        // A near-zero area means the loop is degenerate, so the result falls back to the center of
        // its bounds instead of dividing by zero.
        if (Math.Abs(num) < 1E-16)
        {
            AxisAlignedBox2d bounds = outer.GetBounds();
            result = new Vector2d((double)0.5 * ((double)bounds.Min.x + (double)bounds.Max.x), (double)0.5 * ((double)bounds.Min.y + (double)bounds.Max.y));
        }
        else
        {
            // 6A, written as 3 * (2A), is the standard centroid divisor. It works for either
            // winding because the sign cancels.
            double num5 = 3.0 * num;
            double num6 = 0.0;
            double num7 = 0.0;
            int index2 = 0;
            int vertexCount2 = outer.VertexCount;
            while (true)
            {
                int num8 = index2;
                int num9 = vertexCount2 - 1;
                if (num8 > num9)
                {
                    break;
                }
                Vector2d vector2d3 = outer[index2];
                Vector2d vector2d4 = outer[(index2 + 1) % vertexCount2];
                double num10 = vector2d3.x * vector2d4.y - (double)vector2d4.x * (double)vector2d3.y;
                num6 += ((double)vector2d3.x + (double)vector2d4.x) * num10;
                num7 += ((double)vector2d3.y + (double)vector2d4.y) * num10;
                index2++;
            }
            result = new Vector2d(num6 / num5, num7 / num5);
        }
        return result;
    }

    /// <summary>
    /// Places points on a spiral that winds out from the start: the radius classes in turn
    /// (X: a plant's radius, Y: how many of it), largest first, each point at least the two radii
    /// away from every point placed before, at most count points in all. Each point's z is its
    /// radius, by which the caller tells the classes apart.
    /// </summary>
    public List<Vector3d> Generate(List<PointData> radiusParams, int count, Vector2d start)
    {
        var placed = new List<Vector3d>();
        if (radiusParams == null || radiusParams.Count == 0 || count <= 0)
            return placed;
        double step = Math.Max(radiusParams.Min(p => p.X), 0.001);
        // The spiral r = a * angle moves out by one smallest radius per turn.
        double a = step / (2 * Math.PI);
        double angle = 0;
        foreach (PointData radiusClass in radiusParams.OrderByDescending(p => p.X))
        {
            for (int i = 0; i < (int)radiusClass.Y && placed.Count < count; i++)
            {
                while (true)
                {
                    double distance = a * angle;
                    var candidate = new Vector2d(start.x + distance * Math.Cos(angle), start.y + distance * Math.Sin(angle));
                    bool isFree = placed.All(q => Math.Sqrt((q.x - candidate.x) * (q.x - candidate.x) + (q.y - candidate.y) * (q.y - candidate.y)) >= q.z + radiusClass.X);
                    // Half a smallest radius of arc per move, so no free place is stepped over.
                    angle += step / 2 / Math.Max(distance, step);
                    if (isFree)
                    {
                        placed.Add(new Vector3d(candidate.x, candidate.y, radiusClass.X));
                        break;
                    }
                }
            }
        }
        return placed;
    }
}
