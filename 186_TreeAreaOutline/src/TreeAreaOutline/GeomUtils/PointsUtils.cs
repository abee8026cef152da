/*
 * Static helpers for point loops grouped with their elements. FilterOutPoints thins long loops
 * into a new structure, and FilterOutResultWithShortCurveTolerance drops near-coincident points in
 * place. The remaining methods compute a 2D bounding box, its center and half-extents, and test
 * whether a vertex loop has edges of equal length. Each result entry pairs a list of (Element,
 * ElementId) with a list of point loops, and both the thinning and the pruning methods keep that
 * pairing and the order of the loops.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using Autodesk.Revit.DB;

namespace TreeAreaOutline.GeomUtils
{
    public static class PointsUtils
    {
        /// <summary>
        /// Builds a new result that reuses each ElementsAndIds reference and has one loop per input
        /// loop. With N = takeEveryNthPointFromClipperPolygon and integer division, a loop is
        /// thinned only when Count/N/2 reaches the spline degree and (Count-4)/N reaches N. An N of
        /// zero throws DivideByZeroException.
        /// </summary>
        public static List<(List<(Element, ElementId)> ElementsAndIds, List<List<XYZ>> ListOfPoints)> 
            FilterOutPoints(List<(List<(Element, ElementId)> ElementsAndIds, List<List<XYZ>> ListOfPoints)> resultData,
                        int takeEveryNthPointFromClipperPolygon, int degreeOfNurbSpline)
        {
            var listToReturn = new List<(List<(Element, ElementId)> ElementsAndIds, List<List<XYZ>> ListOfPoints)>();
            for (int curvesCounter = default; curvesCounter < resultData.Count; curvesCounter++)
            {
                var singlePointListForNurbs = new List<List<XYZ>>();
                for (int loopsCounter = default; loopsCounter < resultData[curvesCounter].ListOfPoints.Count; loopsCounter++)
                {
                    var tempList = new List<XYZ>();
                    if (resultData[curvesCounter].ListOfPoints[loopsCounter] != null
                        && resultData[curvesCounter].ListOfPoints[loopsCounter].Any())
                    {
                        var delta = (resultData[curvesCounter].ListOfPoints[loopsCounter].Count - 4) / takeEveryNthPointFromClipperPolygon;
                        var deltaPerDegree = resultData[curvesCounter].ListOfPoints[loopsCounter].Count / takeEveryNthPointFromClipperPolygon / 2;
                        if (deltaPerDegree >= degreeOfNurbSpline && delta >= takeEveryNthPointFromClipperPolygon)
                        {
                            // For 100 points, N 5 and degree 3, the checks give 19 and 10, so the
                            // loop is thinned. It keeps the first two points, indices 2, 7 … 97
                            // (20 points) and the last two, 24 points in all.
                            tempList.AddRange(resultData[curvesCounter].ListOfPoints[loopsCounter].Take(2));
                            for (int pointCounter = 2; pointCounter < resultData[curvesCounter].ListOfPoints[loopsCounter].Count - 2; pointCounter += takeEveryNthPointFromClipperPolygon)
                            {
                                tempList.Add(resultData[curvesCounter].ListOfPoints[loopsCounter][pointCounter]);
                            }
                            tempList.AddRange(resultData[curvesCounter].ListOfPoints[loopsCounter]
                                .Skip(resultData[curvesCounter].ListOfPoints[loopsCounter].Count - 2));
                        }
                    }

                    // A loop that was not thinned is passed on as the same list instance, and a
                    // null or empty loop becomes null.
                    List<XYZ> pointsToAdd = null;
                    if (tempList.Any())
                    {
                        pointsToAdd = tempList;
                    }
                    else
                    {
                        if (resultData[curvesCounter].ListOfPoints[loopsCounter] != null
                            && resultData[curvesCounter].ListOfPoints[loopsCounter].Any())
                        {
                            pointsToAdd = resultData[curvesCounter].ListOfPoints[loopsCounter];
                        }
                    }
                    singlePointListForNurbs.Add(pointsToAdd);
                }
                listToReturn.Add((resultData[curvesCounter].ElementsAndIds, singlePointListForNurbs));
            }

            return listToReturn;
        }

        /// <summary>
        /// Changes the loops in place, removing any point closer than the application's
        /// ShortCurveTolerance to its predecessor. The first point is never removed.
        /// </summary>
        public static void FilterOutResultWithShortCurveTolerance(Document doc, List<(List<(Element, ElementId)> ElementsAndIds, List<List<XYZ>> ListOfPoints)> resultData)
        {
            foreach (var (ElementsAndIds, ListOfPoints) in resultData)
            {
                foreach (var pointsList in ListOfPoints)
                {
                    if (pointsList != null && pointsList.Any())
                    {
                        // Walking backwards stops RemoveAt from shifting points that have not been
                        // visited yet. Each point is measured against its original predecessor, so
                        // in a run of close points every point except the first is removed.
                        for (int pointCount = pointsList.Count - 1; pointCount > 0; pointCount--)
                        {
                            var lengthInFeet = pointsList[pointCount].DistanceTo(pointsList[pointCount - 1]);
                            if (lengthInFeet < doc.Application.ShortCurveTolerance)
                            {
                                pointsList.RemoveAt(pointCount);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Z is ignored. An empty list leaves the starting values, so min_x ends at double.MaxValue
        /// and max_x at double.MinValue.
        /// </summary>
        public static void GetMinAndMaxForPoints(List<XYZ> points, out double min_x, out double max_x, out double min_y, out double max_y)
        {
            min_x = double.MaxValue;
            min_y = double.MaxValue;
            max_x = double.MinValue;
            max_y = double.MinValue;

            foreach (var point in points)
            {
                if (point.X < min_x)
                {
                    min_x = point.X;
                }

                if (point.X > max_x)
                {
                    max_x = point.X;
                }

                if (point.Y < min_y)
                {
                    min_y = point.Y;
                }

                if (point.Y > max_y)
                {
                    max_y = point.Y;
                }
            }
        }

        /// <summary>
        /// Z is taken from min rather than averaged. With min (0,0,z) and max (4,2,·) the center is
        /// (2,1,z), GetRadiusX gives 2 and GetRadiusY gives 1.
        /// </summary>
        public static XYZ GetCenter(XYZ min, XYZ max)
        {
            var center = new XYZ((min.X + max.X) / 2, (min.Y + max.Y) / 2, min.Z);
            return center;
        }

        public static double GetRadiusX(XYZ min, XYZ max)
        {
            var radiusX = Math.Abs(max.X - min.X) / 2;
            return radiusX;
        }

        public static double GetRadiusY(XYZ min, XYZ max)
        {
            var radiusX = Math.Abs(max.Y - min.Y) / 2;
            return radiusX;
        }

        public static double GetRadius(double min, double max)
        {
            var radius = Math.Abs(max - min) / 2;
            return radius;
        }

        /// <summary>
        /// Compares each consecutive edge with the closing edge from the last vertex to the first,
        /// allowing a difference of one twentieth of that closing edge. A closing edge of 10 allows
        /// 0.5, so an edge of 10.3 passes and one of 10.6 returns false. A single vertex returns
        /// true, and an empty list throws from Last.
        /// </summary>
        public static bool CheckIfRectangleIsSquare(List<XYZ> vertices)
        {
            var isSqare = true;
            var lengthForWholeRectangle = vertices.Last().DistanceTo(vertices.First());
            var tolerance = lengthForWholeRectangle / 20;
            for (int counter = default; counter < vertices.Count - 1; counter++)
            {
                var lengthForSingleIteration = vertices[counter].DistanceTo(vertices[counter + 1]);
                var itemRatio = Math.Abs(lengthForSingleIteration - lengthForWholeRectangle);

                if (itemRatio > tolerance)
                {
                    isSqare = false;
                    break;
                }
            }

            return isSqare;
        }
    }
}
