/*
 * Tests whether a point lies inside a closed polygon in the XY plane, ignoring Z, by summing
 * quarter-turn winding steps. The public helpers reduce a curve loop, a curve list or a point list
 * to UV vertices and pass them to IsInsidePolygon. Each curve contributes only its start point, so
 * arcs become chords. The test walks each edge, sorts both ends into quadrants around the point
 * and corrects steps that skip a quadrant.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

internal static class PolygonContainment
{
    /// <summary>
    /// Returns the quadrant of unitA around unitB, numbered counterclockwise: 0 upper right, 1
    /// upper left, 2 lower left, 3 lower right. Points level with unitB on either axis count as
    /// left or lower.
    /// </summary>
    private static int CompareScalarUV(UV unitA, UV unitB)
    {
        if (unitA.U > unitB.U)
        {
            if (unitA.V > unitB.V) { return 0; }
            else { return 3; }
        }
        else
        {
            if (unitA.V > unitB.V) { return 1; }
            else { return 2; }
        }
    }

    /// <summary>
    /// This is reached only for edges between opposite quadrants, whose ends lie on different sides
    /// in V, so the divisor is never zero.
    /// </summary>
    private static double ComputeXGivenY(UV a, UV b, double y)
    {
        double m = (a.U - b.U) / (a.V - b.V);
        return b.U - (b.V - y) * m;
    }

    /// <summary>
    /// A step of 3 or -3 is really one quarter turn the other way, for example 0 to 3 counts -1. A
    /// step of ±2 skips a quadrant, so its direction depends on where the edge crosses the point's
    /// horizontal line. Crossing to the right flips the sign, so 0 to 2 passing right of the point
    /// counts -2, a clockwise half turn.
    /// </summary>
    private static void AddSegmentToWindingIfIntersected(ref int winding, UV a, UV b, UV p)
    {
        switch (winding)
        {
            case 3:
                {
                    winding = -1;
                    break;
                }
            case -3:
                {
                    winding = 1;
                    break;
                }
            case 2:
            case -2:
                {
                    if (ComputeXGivenY(a, b, p.V) > p.U)
                    {
                        // we need to change sign
                        winding = -winding;
                    }
                    break;
                }
            default: break;
        }
    }

    public static bool IsInsidePolygon(UV point, List<UV> vertices)
    {
        int runningWinding = 0, i;
        // First throws on an empty vertex list.
        var startWinding = CompareScalarUV(vertices.First(), point);
        int n = vertices.Count;
        for (i = 0; i < n; i++)
        {
            UV v = vertices[i];
            // The last vertex wraps to the first, closing the polygon.
            UV vNext = vertices[i + 1 < n ? i + 1 : 0];

            int endWinding = CompareScalarUV(vNext, point);
            int w = endWinding - startWinding;
            AddSegmentToWindingIfIntersected(ref w, v, vNext, point);
            runningWinding += w;

            startWinding = endWinding;
        }
        // true if we wind 1 full cycle, CCW or CW)
        return (runningWinding == 4 || runningWinding == -4);
    }

    public static bool IsInsideLoop(XYZ point, CurveLoop curves)
    {
        UV pointInUV = new UV(point.X, point.Y);
        var curvesXYZ = curves.Select(x => x.GetEndPoint(0));
        var curvesUV = curvesXYZ.ToList().Select(x => new UV(x.X, x.Y)).ToList();
        return IsInsidePolygon(pointInUV, curvesUV);
    }

    public static bool IsInsideCurves(XYZ point, List<Curve> curves)
    {
        UV pointInUV = new UV(point.X, point.Y);
        var curvesXYZ = curves.Select(x => x.GetEndPoint(0));
        var curvesUV = curvesXYZ.ToList().Select(x => new UV(x.X, x.Y)).ToList();
        return IsInsidePolygon(pointInUV, curvesUV);
    }

    public static bool IsInsidePoints(XYZ point, List<XYZ> curves)
    {
        UV pointInUV = new UV(point.X, point.Y);
        var curvesXYZ = curves;
        var curvesUV = curvesXYZ.ToList().Select(x => new UV(x.X, x.Y)).ToList();
        return IsInsidePolygon(pointInUV, curvesUV);
    }

}
