/*
 * Point-in-polygon tests in the XY (UV) plane, plus small utilities for line-plane intersection,
 * rounded range checks, box containment and point rounding. IsPointInPolygon numbers the quadrant
 * of each polygon vertex around the test point and sums the signed quadrant steps along the edges.
 * IsPointInCurveLoop and IsPointInCurves reduce their curves to deduplicated XY points taken
 * through CreateBoundary.GetReference and pass them to it.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

static class GeometryHelpers2
{
    /// <summary>
    /// Quadrants are numbered counterclockwise around refUvPoint: 0 upper right, 1 upper left, 2
    /// lower left, 3 lower right. A point exactly on the reference U or V line falls on the left or
    /// lower side.
    /// </summary>
    static int GetNumberOfBoundary(UV uVPoint, UV refUvPoint)
    {
        int result = uVPoint.U > refUvPoint.U 
            ? (uVPoint.V > refUvPoint.V) ? 0 : 3 
            : (uVPoint.V > refUvPoint.V) ? 1 : 2;
        return result;
    }

    /// <summary>
    /// Returns the U at which the line through both points reaches V = v. It is only called for a
    /// ±2 step, whose endpoints lie on opposite V sides, so the denominator is never zero.
    /// </summary>
    static double GetIntersectionXCoordinate(UV point1, UV point2, double v)
    {
        double result = point2.U - ((double)(point2.V - v) * ((point1.U - point2.U) / (point1.V - point2.V)));
        return result;
    }

    static void CorrectionBorder(ref int travel, UV startPoint, UV endPoint, UV localPoint)
    {
        // A step of ±3 is really one quadrant across the 3/0 seam: 3 to 0 gives -3, which becomes
        // +1. A step of ±2 passes the point diagonally, and the side on which the edge crosses the
        // point's V line sets its direction.
        switch (travel)
        {
            case 3:
            case -3:
                travel = travel < 0 ? 1 : -1;
                break;

            case 2:
            case -2:
                if (GetIntersectionXCoordinate(startPoint, endPoint, localPoint.V) > localPoint.U)
                {
                    travel = -travel;
                }

                break;
        }
    }

    public static bool IsPointInPolygon(UV localPoint, List<UV> regionPoints)
    {
        /* An based by Jordan Curve Theory (straight, turn, travel)*/

        int startLine = GetNumberOfBoundary(regionPoints.First(), localPoint);
        int turnsNumber = 0;

        for (int i = 0, loopTo = regionPoints.Count; i < loopTo; i++)
        {
            UV startPoint = regionPoints[i];
            UV endPoint = regionPoints[i + 1 < loopTo ? i + 1 : 0];

            int endLine = GetNumberOfBoundary(endPoint, localPoint);

            int travel = endLine - startLine;
            CorrectionBorder(ref travel, startPoint, endPoint, localPoint);
            turnsNumber += travel;
            startLine = endLine;
        }

        // One full circuit around the point totals ±4 quadrant steps, while a point outside sums
        // to 0; an empty list throws in First().
        return turnsNumber == 4 || turnsNumber == -4;
    }

    public static bool IsPointInCurveLoop(XYZ localPoint, CurveLoop boundary)
    {
        /* An based by Jordan Curve Theory (straight, turn, travel)*/

        UV point = new UV(localPoint.X, localPoint.Y);
        var newPoints = boundary.Select(p => CreateBoundary.GetReference(p)).ToList();
        newPoints = CurveGeometry.DeduplicatePoints(newPoints);
        var regionPoints = newPoints.Select(p => new UV(p.X, p.Y)).ToList();

        return IsPointInPolygon(point, regionPoints);
    }

    public static bool IsPointInCurves(XYZ localPoint, List<Curve> boundary)
    {
        /* An based by Jordan Curve Theory (straight, turn, travel)*/

        UV point = new UV(localPoint.X, localPoint.Y);
        var newPoints = boundary.Select(p => CreateBoundary.GetReference(p)).ToList();
        newPoints = CurveGeometry.DeduplicatePoints(newPoints);
        var regionPoints = newPoints.Select(p => new UV(p.X, p.Y)).ToList();

        return IsPointInPolygon(point, regionPoints);
    }

    public static XYZ IntersectLinePlane(XYZ pass, XYZ direction, Plane plane)
    {
        XYZ pointInPlane = plane.Origin;
        XYZ normal = plane.Normal;

        // A direction parallel to the plane makes the divisor zero, which gives infinite or NaN
        // coordinates.
        double t = (pointInPlane - pass).DotProduct(normal) / direction.DotProduct(normal);

        XYZ newPoint = (t * direction) + pass;
        return newPoint;
    }

    public static bool IsWithinRange(double v1, double v2, double v3)
    {
        v1 = Math.Round(v1, 9);
        v2 = Math.Round(v2, 9);
        v3 = Math.Round(v3, 9);

        // Bounds are inclusive: v1 must lie between v2 and v3 after all three are rounded to nine
        // digits.
        return v2 <= v1 && v1 <= v3;
    }

    public static bool IsInsideBox(XYZ testPoint, BoundingBoxXYZ box)
    {
        XYZ boundMin = box.Min;
        XYZ boundMax = box.Max;

        // X and Y bounds are inclusive but Z bounds are strict, so a point on the box's top or
        // bottom face counts as outside.
        bool result = boundMin.X <= testPoint.X && testPoint.X <= boundMax.X
            && boundMin.Y <= testPoint.Y && testPoint.Y <= boundMax.Y
            && boundMin.Z < testPoint.Z && testPoint.Z < boundMax.Z
            ? true : false;

        return result;
    }

    public static int CountValuesInRange(List<XYZ> rP, double iZ, double maxZ)
    {
        int counterKeyPass = 0;
        for (int z = 0, loopTo = rP.Count; z < loopTo; z++)
        {
            if (IsWithinRange(rP[z].Z, iZ, maxZ))
            {
                counterKeyPass += 1;
            }
        }

        return counterKeyPass;
    }

    public static XYZ RoundTo(this XYZ point, int digits)
    {
        XYZ result = new XYZ(Math.Round(point.X, digits), Math.Round(point.Y, digits), Math.Round(point.Z, digits));
        return result;
    }
}
