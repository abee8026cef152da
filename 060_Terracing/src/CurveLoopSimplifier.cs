/*
 * Turns one planar curve loop, which may cross itself, into a list of simple closed loops of
 * straight lines at the loop's starting elevation. The curves' start points are deduplicated,
 * scaled to integers for Clipper's polygon simplification, and scaled back. Points closer than
 * RevitContext.Tolerance are then thinned out and the rest are joined into lines. A null loop
 * comes back as a one-item list holding null.
 */
using Autodesk.Revit.DB;
using ClipperLib;
using System;
using System.Collections.Generic;
using System.Linq;

sealed class CurveLoopSimplifier
{
    public static List<CurveLoop> ClipAndSimplifyLoops(CurveLoop loop)
    {
        if (loop == null)
        {
            return new List<CurveLoop>() { loop };
        }

        //высота контура
        double elevation = loop.First().GetEndPoint(0).Z;
        // Coordinates are rounded to eight digits and then multiplied by 10^9, so 1.234567891
        // becomes 1.23456789 and then the integer 1234567890.
        int precision = 9;
        int roundDigits = precision - 1;
        double scale = Math.Pow(10, precision);

        // Only each curve's start point is kept, so an arc becomes a single straight chord.
        List<XYZ> points = loop.Select(curve => curve.GetEndPoint(0)).ToList();
        points = CurveGeometry.DeduplicatePoints(points);

        //перевод в целочисленные координаты
        List<IntPoint> intPoints = new List<IntPoint>();
        foreach (XYZ point in points)
        {
            double x = Math.Round(point.X, roundDigits);
            double y = Math.Round(point.Y, roundDigits);
            intPoints.Add(new IntPoint((long)(x * scale), (long)(y * scale)));
        }

        List<IntPoint> polygon = new List<IntPoint>(intPoints.Count);
        polygon.AddRange(intPoints);
        // Even-odd simplification splits crossing outlines into separate simple polygons, so one
        // input loop may give several output loops or none.
        List<List<IntPoint>> simplified = Clipper.SimplifyPolygon(polygon, PolyFillType.pftEvenOdd);

        List<CurveLoop> result = new List<CurveLoop>();
        foreach (List<IntPoint> path in simplified)
        {
            List<XYZ> loopPoints = new List<XYZ>();
            for (int i = 0; i < path.Count; i++)
            {
                loopPoints.Add(new XYZ(path[i].X / scale, path[i].Y / scale, elevation));
            }

            //удаление слишком близких точек
            int index = 0;
            while (index < loopPoints.Count)
            {
                int next = index.Equals(loopPoints.Count - 1) ? 0 : index + 1;
                if (loopPoints[index].DistanceTo(loopPoints[next]) >= RevitContext.Tolerance)
                {
                    index++;
                }
                else
                {
                    // The index stays put after a removal, so the same point is tested against its
                    // new neighbour; wrapping to 0 also compares the last point with the first.
                    loopPoints.RemoveAt(next);
                }
            }

            CurveLoop curveLoop = new CurveLoop();
            for (int i = 0; i < loopPoints.Count; i++)
            {
                int next = i.Equals(loopPoints.Count - 1) ? 0 : i + 1;
                curveLoop.Append(Line.CreateBound(loopPoints[i], loopPoints[next]));
            }

            if (!curveLoop.IsOpen())
            {
                result.Add(curveLoop);
            }
        }

        return result;
    }
}
