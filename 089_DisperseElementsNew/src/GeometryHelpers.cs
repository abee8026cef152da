/*
 * Geometry helpers for point containment, range checks and polygon offsetting on Revit
 * coordinates. The quadrant-based IsPointInPolygon is the core test: IsPointOnFace, IsPointInLoop
 * and IsPointInCurves each turn a boundary into a UV vertex list and pass it in. Before that, they
 * drop points that repeat after rounding to nine digits. FilterPointsInLoops uses g3 polygons
 * instead, and InflatePath offsets a path with Clipper2 in scaled integer coordinates.
 */
using Autodesk.Revit.DB;
using g3;
using System;
using System.Collections.Generic;
using System.Linq;
using Clipper2Lib;

static partial class GeometryHelpers
{
    /// <summary>
    /// Returns the quadrant of a relative to b, numbered counter-clockwise: 0 upper right, 1 upper
    /// left, 2 lower left, 3 lower right; a point level with b in U or V counts as left or lower.
    /// </summary>
    private static int GetOrientation(UV a, UV b)
    {
        int res;
        if (a.U > b.U)
            res = a.V > b.V ? 0 : 3;
        else
            res = a.V > b.V ? 1 : 2;
        return res;
    }

    private static double GetCoordY(UV a, UV b, double y)
    {
        // U coordinate where line ab reaches V = y; for a=(0,0), b=(2,2) and y=1 it gives 2 - 1*1
        // = 1.
        var x = b.U - (b.V - y) * ((a.U - b.U) / (a.V - b.V));
        return x;
    }

    private static void ChangeResult(ref int result, UV a, UV b, UV c)
    {
        // Normalises a quadrant step: 3 and -3 are wrap-arounds and become -1 and 1; a step of ±2
        // means the edge jumped across diagonal quadrants, and its sign is flipped when the edge
        // crosses p's V to the right of p.
        switch (result)
        {
            case 3:
                result = -1;
                break;
            case -3:
                result = 1;
                break;
            case -2:
            case 2:
                var x = GetCoordY(a, b, c.V);
                if (x > c.U)
                {
                    result = -result;
                }

                break;
        }
    }

    public static bool IsPointInPolygon(UV p, List<UV> border)
    {
        // Sums the quadrant steps around p while walking the boundary and closing back to the
        // first vertex; one full turn gives ±4. Example: for the square
        // (1,1),(-1,1),(-1,-1),(1,-1) with p at the origin, the steps are 1, 1, 1 and -3 turned
        // into 1, for a total of 4, so p is inside.
        var initialDirection = GetOrientation(border.First(), p);
        var count = 0;
        for (var i = 0; i < border.Count; i++)
        {
            var p1 = border[i];
            var p2 = border[((i + 1) < border.Count) ? (i + 1) : 0];
            var direction = GetOrientation(p2, p);
            var d = direction - initialDirection;
            ChangeResult(ref d, p1, p2, p);
            count += d;
            initialDirection = direction;
        }

        var result = (count == 4) || (count == -4);
        return result;
    }

    public static bool IsPointOnFace(XYZ p, Face face, CurveLoop projectionLoop)
    {
        // A null projection or a missing UV point gives false.
        var projection = face.Project(p);

        if (projection is { UVPoint: { } })
        {
            var uv = face.Project(p).UVPoint;
            // Loop start points are projected onto the face, so the test runs in the face's UV
            // space.
            var curves = RevitExtensions.DistinctByRoundingXYZ(projectionLoop.Select(c => c.GetEndPoint(0)), 9);
            var boundaryUVList = curves.Select(c => face.Project(c).UVPoint).ToList();

            return IsPointInPolygon(uv, boundaryUVList);
        }

        return false;
    }

    public static List<XYZ> FilterPointsInLoops(List<XYZ> points, List<CurveLoop> surroundingFaces)
    {
        var polygons = new List<Polygon2d>();
        // Only X and Y are used, so Z is ignored; a point is kept if any loop polygon contains it,
        // and an empty loop list drops every point.
        foreach (var loop in surroundingFaces)
        {
            var testPoints = loop.Select(c => c.GetEndPoint(0)).Select(p => new Vector2d(p.X, p.Y));

            var polyForFace = new Polygon2d(testPoints);

            polygons.Add(polyForFace);
        }

        points = points.Where(p =>
        {
            var point = new Vector2d(p.X, p.Y);

            var result = polygons.Any(c => c.Contains(point));

            return result;
        }).ToList();

        return points;
    }

    /// <summary>
    /// Sprawdza, czy punkt mieści się wewnątrz pętli
    /// </summary>
    public static bool IsPointInLoop(XYZ point, CurveLoop curveLoop)
    {
        var uv = new UV(point.X, point.Y);

        // Tessellation keeps arcs and splines as many vertices, unlike IsPointInCurves, which uses
        // only start points and so treats each curve as a straight chord.
        var curves = RevitExtensions.DistinctByRoundingXYZ(curveLoop.SelectMany(c => c.Tessellate()), 9).ToList();
        var boundaryUVList = curves.Select(c => new UV(c.X, c.Y)).ToList();

        var result = IsPointInPolygon(uv, boundaryUVList);

        return result;
    }

    /// <summary>
    /// Sprawdza, czy punkt mieści się wewnątrz pętli
    /// </summary>
    public static bool IsPointInCurves(XYZ point, List<Curve> curveLoop)
    {
        var uv = new UV(point.X, point.Y);

        var curves = RevitExtensions.DistinctByRoundingXYZ(curveLoop.Select(c => c.GetEndPoint(0)).ToList(), 9);
        var boundaryUVList = curves.Select(c => new UV(c.X, c.Y)).ToList();

        var result = IsPointInPolygon(uv, boundaryUVList);

        return result;
    }

    public static XYZ IntersectLineWithPlane(XYZ basisPoint, XYZ pointDirection, Plane plane)
    {
        var planeOrigin = plane.Origin;

        var normal = plane.Normal;

        // Solves t = (O − P)·n / (d·n); for P=(0,0,5), d=(0,0,-1) and the plane z=0 with normal
        // (0,0,1), t=5 and the result is the origin. A direction parallel to the plane makes the
        // divisor zero and the coordinates non-finite.
        var t = (planeOrigin - basisPoint).DotProduct(normal) / pointDirection.DotProduct(normal);

        var intersectionPoint = t * pointDirection + basisPoint;

        return intersectionPoint;
    }

    public static bool IsWithinRange(double a, double b, double c)
    {
        // All three values are rounded to nine decimals before the inclusive test b ≤ a ≤ c, so
        // tiny floating errors at the bounds still count as inside.
        var toRoot = 9;
        a = Math.Round(a, toRoot);
        b = Math.Round(b, toRoot);
        c = Math.Round(c, toRoot);
        var result = (b <= a) && (a <= c);
        return result;
    }

    public static bool IsInsideBoundingBox(XYZ a, BoundingBoxXYZ box)
    {
        var min = box.Min;
        var max = box.Max;
        // X and Y bounds are inclusive but Z bounds are strict, so a point exactly on the box's
        // top or bottom is outside.
        var result = (min.X <= a.X) && (a.X <= max.X) && (min.Y <= a.Y) && (a.Y <= max.Y) && (min.Z < a.Z) && (a.Z < max.Z); //jest w przedziale
        return result ? true : false;
    }

    public static int CountPointsInZRange(List<XYZ> intersections, double a, double b)
    {
        var count = 0;
        for (var i = 0; i < intersections.Count; i++)
        {
            // a and b act as the lower and upper Z limits, both inclusive after rounding.
            if (IsWithinRange(intersections[i].Z, a, b))
            {
                count++;
            }
        }

        return count;
    }

    public static PathD InflatePath(this PathD path, double offsetSize)
    {
        try
        {
            // Coordinates are scaled by 100000 into Clipper's integer type, so the offset distance
            // is scaled by the same factor and results are scaled back by its inverse; an offset
            // of 0.5 becomes 50000 units.
            var scale = 100000.0;
            var p1 = Clipper.ScalePath64(path, scale);

            // Uses a miter limit of 2 and a closed-polygon ending; a negative offsetSize shrinks
            // the polygon.
            var clipOffset = new ClipperOffset(2, 0, false, false);
            clipOffset.AddPath(p1, Clipper2Lib.JoinType.Miter, EndType.Polygon);

            var offset = new Paths64();
            clipOffset.Execute(offsetSize * scale, offset);
            offset = Clipper.SimplifyPaths(offset, UnitConstants.Precision,
                false);

            var scaledPathsD = Clipper.ScalePathsD(offset, 1 / scale);
            // When the offset splits into several paths, the one with the largest signed area is
            // kept; an empty result or any exception returns the input path unchanged.
            var makePath = scaledPathsD.OrderByDescending(c => Clipper.Area(c)).FirstOrDefault();

            return makePath ?? path;
        }
        catch (Exception)
        {
            return path;
        }
    }
}
