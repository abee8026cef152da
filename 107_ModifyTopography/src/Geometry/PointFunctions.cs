/*
 * Removes near-duplicate and exact-duplicate Revit XYZ points. One method returns either the kept
 * points or the discarded ones after an XY proximity check, one removes points by full 3D
 * distance, and one removes exact duplicates by comparing round-trip text forms.
 * GeneralPointFiltering chains the exact pass and then the distance pass. The default tolerance of
 * 1/304.8 is one millimetre in Revit's internal foot units.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.Revit.DB;

namespace ModifyTopography.Geometry
{
    internal static class PointFunctions
    {
        /// <summary>
        /// Creates list of distinct points with given tolerance
        /// </summary>
        /// <param name="reverse">False - returns only distinct points, True - returns removed close points</param>
        public static List<XYZ> DistinctPointsWithTolerance(List<XYZ> originalPoints, bool reverse)
        {
            var point = originalPoints;
            var points = originalPoints; 
            point = point.Select(x => new XYZ(x.X, x.Y, 0)).ToList(); // Getting 2d points (x and y)
            
            // Each tuple holds the index, the flattened XY point and the original 3D point. The
            // index keeps otherwise equal tuples distinct, so Remove and Except act on exactly one
            // entry.
            var points_list = new List<(int, XYZ, XYZ)>(); // Creating tuple for points comparing
            var points_list2 = new List<(int, XYZ, XYZ)>(); 

            for (var i = 0; i < point.Count; i++)
            {
                points_list.Add((i, point[i], points[i]));
                points_list2.Add((i, point[i], points[i]));
            }
                
            // Fixed XY tolerance of one millimetre in feet; this method has no tolerance
            // parameter.
            double koef = 1.0/304.8;

            for (var i = 0; i < points_list.Count;)
            {
                var item = points_list[i];

                // The match set always contains the current item itself, because its distance is
                // zero. A count of 1 therefore means the point has no close neighbour.
                var a2 = points_list.AsParallel()
                    .Where(x => x.Item2.DistanceTo(item.Item2) < koef)
                    .ToList();

                if (a2.Count <= 1)
                    i = ++i;
                else if (a2.Count > 1)
                {
                    // Keeps the current point and drops every other point within tolerance, so in
                    // each cluster the earliest surviving point in list order wins. Example: XY
                    // points at 0, 0.0005 and 0.01 feet leave 0 and 0.01.
                    a2 = a2.Where(x => !x.Item1.Equals(item.Item1)).ToList();

                    foreach (var item2 in a2)
                        points_list.Remove(item2);

                    i = ++i;
                }
            }
            
            var points_list_distinct = new List<XYZ>();
            // Both branches return Item3, so Z is preserved even though the comparison ignored it.
            if (!reverse)
                points_list_distinct = points_list.Select(x => x.Item3).ToList();
            else
                points_list_distinct = points_list2.Except(points_list).Select(x => x.Item3).ToList();

            return points_list_distinct;
        }

        /// <summary>
        /// Similar to DistinctPointsWithTolerance, but compares full 3D distance and counts a
        /// distance equal to the tolerance as a match.
        /// </summary>
        public static List<XYZ> DistinctPointsByDistance(
            List<XYZ> points,
            double tolerance = 1.0/304.8)
        {
            if (points.Any() == false)
                return new List<XYZ>();

            // Builds a new list, so the Remove calls below never change the caller's list.
            points = points.Where(x => !(x is null)).ToList();

            for (int i = 0; i < points.Count;)
            {
                List<XYZ> pointsToDelete = points
                    .Where(
                        x => x.DistanceTo(points[i]) <= tolerance
                    ).ToList();


                // A count of 1 is only the point itself. When neighbours are removed, i is not
                // advanced, so the same point is checked again and then passes through the else
                // branch.
                if (pointsToDelete.Count > 1)
                {
                    pointsToDelete = pointsToDelete
                        .Except(
                            new List<XYZ>() { points[i] }
                        ).ToList();

                    if (pointsToDelete.Any() == false)
                        i++;

                    for (int j = 0; j < pointsToDelete.Count; j++)
                        points.Remove(pointsToDelete[j]);
                }
                else
                {
                    i++;
                }
            }

            return points;
        }

        public static List<XYZ> DistinctPoints(IList<XYZ> points)
        {
            if (points.Any() == false)
                return new List<XYZ>();

            points = points.Where(x => !(x is null)).ToList();

            // The "R" round-trip format keeps every bit of each coordinate, so string equality
            // means exact coordinate equality. AsOrdered keeps the input order, so the first
            // occurrence of each point survives Distinct.
            List<string> xyzs = points
                .AsParallel()
                .AsOrdered()
                .Select(x => string.Format(CultureInfo.InvariantCulture, "({0:R}, {1:R}, {2:R})", x.X, x.Y, x.Z)).ToList();

            // Reduces "(1.5, 2, 0)" to "1.5,2,0" so it can be split on commas and parsed back
            // below.
            xyzs = xyzs
                .Distinct()
                .Select(x => x.Replace("(", string.Empty).Replace(")", string.Empty))
                .Select(x => x.Replace(" ", string.Empty))
                .ToList();

            var reslist = new List<XYZ>();
            foreach (string item in xyzs)
            {
                var xyz = item.Split(
                    new string[] { "," },
                    StringSplitOptions.RemoveEmptyEntries).ToList();
                double x = double.Parse(xyz[0], CultureInfo.InvariantCulture);
                double y = double.Parse(xyz[1], CultureInfo.InvariantCulture);
                double z = double.Parse(xyz[2], CultureInfo.InvariantCulture);
                var p = new XYZ(x, y, z);
                reslist.Add(p);
            }
            return reslist;
        }

        public static List<XYZ> GeneralPointFiltering(
            List<XYZ> points,
            double tolerance = 1.0 / 304.8)
        {
            // The exact-match pass runs first and shrinks the list before the pairwise distance
            // pass, which scans the whole list for each point.
            points = DistinctPoints(points);
            points = DistinctPointsByDistance(points, tolerance);
            return points;
        }
    }
}
