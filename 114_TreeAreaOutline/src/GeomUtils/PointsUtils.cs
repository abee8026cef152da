/*
 * Point-list helpers for outline polygons: thinning each polygon's points subject to a spline
 * degree, dropping points closer than the document's short-curve tolerance, and measuring bounds,
 * centers, half-extents and squareness. The data is a list of pairs, each an element group with
 * its polygons as point lists. FilterOutPoints returns a new outer list, while
 * FilterOutResultWithShortCurveTolerance edits the point lists in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace TreeAreaOutline.GeomUtils
{
    public static class PointsUtils
    {
        /// <summary>
        /// Each output pair reuses the input element list and has one point list per input polygon,
        /// in the same order, so positions stay aligned. A null or empty polygon becomes null. The
        /// step must be positive, since it divides.
        /// </summary>
        public static List<(List<(Element, ElementId)>, List<List<XYZ>>)> FilterOutPoints(List<(List<(Element, ElementId)>, List<List<XYZ>>)> resultData, int takeEveryNthPointFromClipperPolygon, int degreeOfNurbSpline)
        {
            List<(List<(Element, ElementId)>, List<List<XYZ>>)> result = new List<(List<(Element, ElementId)>, List<List<XYZ>>)>();
            for (int i = 0; i < resultData.Count; i++)
            {
                List<List<XYZ>> tempList = new List<List<XYZ>>();
                for (int j = 0; j < resultData[i].Item2.Count; j++)
                {
                    List<XYZ> newList = new List<XYZ>();
                    if (resultData[i].Item2[j] != null)
                    {
                        if (resultData[i].Item2[j].Any())
                        {
                            // Thinning happens only when both counts reach their limits. With 30
                            // points, step 3 and degree 3, countParts is (30 - 4) / 3 = 8 and
                            // countPartsNurbs is (30 / 3) / 2 = 5. Both reach 3, so indices 0, 1,
                            // then 2, 5, …, 26, then 28 and 29 are kept: 13 points.
                            int countParts = (resultData[i].Item2[j].Count - 4) / takeEveryNthPointFromClipperPolygon;
                            int countPartsNurbs = (resultData[i].Item2[j].Count / takeEveryNthPointFromClipperPolygon) / 2;

                            if (countPartsNurbs >= degreeOfNurbSpline)
                            {
                                if (countParts >= takeEveryNthPointFromClipperPolygon)
                                {
                                    // The first two and last two points are kept so the thinned
                                    // list keeps its ends.
                                    newList.AddRange(resultData[i].Item2[j].Take(2));
                                    for (int n = 2; n < resultData[i].Item2[j].Count - 2; n += takeEveryNthPointFromClipperPolygon)
                                    {
                                        newList.Add(resultData[i].Item2[j][n]);
                                    }
                                    newList.AddRange(resultData[i].Item2[j].Skip(resultData[i].Item2[j].Count - 2));
                                }
                            }
                        }
                    }
                    List<XYZ> addList = null;
                    if (newList.Any())
                    {
                        addList = newList;
                    }
                    else
                    {
                        if (resultData[i].Item2[j] != null)
                        {
                            if (resultData[i].Item2[j].Any())
                            {
                                // A polygon too short to thin is passed on as the same list
                                // object, not a copy.
                                addList = resultData[i].Item2[j];
                            }
                        }
                    }
                    tempList.Add(addList);
                }
                result.Add(new(resultData[i].Item1, tempList));
            }
            return result;
        }

        public static void FilterOutResultWithShortCurveTolerance(Document doc, List<(List<(Element, ElementId)>, List<List<XYZ>>)> resultData)
        {
            foreach ((List<(Element, ElementId)>, List<List<XYZ>>) item in resultData)
            {
                foreach (List<XYZ> list in item.Item2)
                {
                    if (list != null)
                    {
                        if (list.Any())
                        {
                            // Walking backwards means RemoveAt only shifts entries already
                            // visited. Each point is compared with the one before it, index 0 is
                            // never removed, and the gap from last back to first is not checked.
                            for (int i = list.Count - 1; i > 0; i--)
                            {
                                double dist = list[i].DistanceTo(list[i - 1]);
                                if (dist < doc.Application.ShortCurveTolerance)
                                {
                                    list.RemoveAt(i);
                                }
                            }
                        }
                    }
                }
            }
        }

        public static void GetMinAndMaxForPoints(List<XYZ> points, out double min_x, out double max_x, out double min_y, out double max_y)
        {
            // Empty input leaves these starting values, so min ends above max. Z is ignored.
            min_x = double.MaxValue;
            min_y = double.MaxValue;
            max_x = double.MinValue;
            max_y = double.MinValue;
            foreach (XYZ item in points)
            {
                if (item.X < min_x)
                {
                    min_x = item.X;
                }
                if (item.X > max_x)
                {
                    max_x = item.X;
                }
                if (item.Y < min_y)
                {
                    min_y = item.Y;
                }
                if (item.Y > max_y)
                {
                    max_y = item.Y;
                }
            }
        }

        public static XYZ GetCenter(XYZ a, XYZ b)
        {
            // Z comes from a; b's Z is not used.
            XYZ center = new XYZ((a.X + b.X) / 2, (a.Y + b.Y) / 2, a.Z);
            return center;
        }

        public static double GetRadiusX(XYZ a, XYZ b)
        {
            // Half the absolute span: X values of 2 and 8 give 3. GetRadius does the same for two
            // plain numbers.
            double radius_x = Math.Abs(b.X - a.X) / 2;
            return radius_x;
        }

        public static double GetRadiusY(XYZ a, XYZ b)
        {
            double radius_Y = Math.Abs(b.Y - a.Y) / 2;
            return radius_Y;
        }

        public static double GetRadius(double a, double b)
        {
            double radius = Math.Abs(b - a) / 2;
            return radius;
        }

        public static bool CheckIfRectangleIsSquare(List<XYZ> el)
        {
            bool result = true;
            // The closing side from last to first is the reference length, and every other side
            // must be within a twentieth of it. Sides of 10, 10 and 10.4 with a closing 10 give
            // tolerance 0.5 and pass, while 10.6 would fail. A single vertex passes because no
            // side is checked.
            double dist = el.Last().DistanceTo(el.First());
            double tolerance = dist / 20;
            for (int i = 0; i < el.Count - 1; i++)
            {
                double dist2 = el[i].DistanceTo(el[i + 1]);
                double delta = Math.Abs(dist2 - dist);
                if (delta > tolerance)
                {
                    result = false;
                    break;
                }
            }
            return result;
        }
    }
}
