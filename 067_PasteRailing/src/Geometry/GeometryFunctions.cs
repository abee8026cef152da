/*
 * Finds a wall's upward-facing faces and thins point sequences along them. GetTopFaces keeps the
 * non-side faces of the wall's largest solid whose normals point up. The filter methods drop or
 * merge points where the slope barely changes, comparing against thresholds on Menu. IsEqual
 * matches points with separate plan and height tolerances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using PasteRailing.MainLogic;


namespace PasteRailing.Geometry;

internal static class GeometryFunctions
{
    public static List<Face> GetTopFaces(Wall wall)
    {
        // Only the largest-volume solid is used, so smaller solids in the wall's geometry are
        // ignored.
        var solid = wall.get_Geometry(new Options
            {
                ComputeReferences = true,
                IncludeNonVisibleObjects = true
            })
            .OfType<Solid>()
            .OrderByDescending(x => x.Volume)
            .FirstOrDefault();
        if (solid == null) return new List<Face>();

        // Exterior and interior side faces are removed here, so only faces such as the top, bottom
        // and ends can pass the normal test.
        var sideFaces = new List<ShellLayerType>
        {
            ShellLayerType.Exterior,
            ShellLayerType.Interior
        }.SelectMany(x => HostObjectUtils.GetSideFaces(wall, x)
            .Select(reference => wall.GetGeometryObjectFromReference(reference) as Face)!).ToList();

        var solidFaces = solid.Faces.Cast<Face>().ToList();

        var faces = solidFaces.Except(sideFaces).ToList();

        var topFaces = new List<Face>();

        foreach (var face in faces)
        {
            // The normal is sampled at UV (0,0), so a curved face is judged by that one point.
            var normal = face.ComputeNormal(new UV());

            // Rounding to six places keeps tiny floating noise from flipping a face in or out at
            // the Menu.minTopFaceNormal boundary.
            if (Math.Round(normal.Z, 6) >= Menu.minTopFaceNormal
                && Math.Round(normal.Z, 6) <= 2)
                topFaces.Add(face);
        }

        var topFaceSet = topFaces.ToHashSet();

        var topFacesList = topFaceSet.ToList();

        return topFacesList;
    }

    public static List<XYZ> ExtraFilterPoints(List<XYZ> points)
    {
        if (points.Count > 2)
        {
            var toRemovePoints = new List<XYZ>();

            // The first and last points are never visited, so they are always kept.
            for (var i = 1; i < points.Count - 1; i++)
            {
                // Each segment's angle to vertical is scaled by 10 before comparison, so the Menu
                // threshold is in those scaled units.
                var angleSecond = 10 * points[i].Subtract(points[i - 1]).Normalize().AngleTo(XYZ.BasisZ);

                var angleFirst = 10 * points[i + 1].Subtract(points[i])
                    .Normalize().AngleTo(XYZ.BasisZ);

                var angles = Math.Abs(angleSecond - angleFirst);

                var angleNormal = angles <= Menu.angleToEnterPointToRemove;

                if (angleNormal)
                    toRemovePoints.Add(points[i]);
            }

            // Removal decisions all use the original neighbours, because points are only collected
            // in the loop and removed afterwards.
            points = points.Except(toRemovePoints).ToList();
        }

        return points;
    }

    public static List<(bool, List<(double, XYZ)>)> ExtraFilterFacePoints(List<(bool, List<(double, XYZ)>)> facePoints)
    {
        if (!facePoints.Any()) return [];

        // Entries with fewer than two points are dropped, because merging needs both a first and a
        // last point.
        facePoints = facePoints.Where(x => x.Item2.Count > 1).ToList();

        for (var i = 1; i < facePoints.Count - 1; i++)
        {
            var point1 = facePoints[i - 1];
            var point2 = facePoints[i];
            var point3 = facePoints[i + 1];

            var angle1 = 10 * point2.Item2.First().Item2
                .Subtract(point1.Item2.First().Item2).Normalize().AngleTo(XYZ.BasisZ);

            var angle2 = 10 * point3.Item2.First().Item2
                .Subtract(point2.Item2.First().Item2).Normalize().AngleTo(XYZ.BasisZ);

            var angles = Math.Abs(angle1 - angle2);

            var angleNormal = angles <= Menu.angleToEnterPointToRemove;

            // For example, with entries A, B, C, D, where A→B and B→C have nearly the same slope,
            // the result is (A.first to C.last) followed by D.
            if (angleNormal)
            {
                facePoints.Remove(point2);

                facePoints[i - 1] = (point1.Item1, [point1.Item2.First(), point3.Item2.Last()]);

                facePoints.Remove(point3);

                // Stepping back cancels the loop increment, so the merged entry is tested again
                // against the next entry.
                i -= 1;
            }
        }

        // With exactly two entries left, each entry's own first-to-last direction is compared, and
        // they are joined into one if these directions nearly match.
        if (facePoints.Count.Equals(2))
        {
            var start = facePoints.First();

            var angle1 = 10 * start.Item2.Last().Item2
                .Subtract(start.Item2.First().Item2).Normalize().AngleTo(XYZ.BasisZ);

            var finish = facePoints.Last();

            var angle2 = 10 * finish.Item2.Last().Item2
                .Subtract(finish.Item2.First().Item2).Normalize().AngleTo(XYZ.BasisZ);

            var angles = Math.Abs(angle1 - angle2);

            var angleNormal = angles <= Menu.angleToEnterPointToRemove;

            if (angleNormal)
            {
                start = (start.Item1, [start.Item2.First(), finish.Item2.Last()]);

                facePoints = [start];
            }
        }

        return facePoints;
    }

    /// <summary>
    /// X and Y must both be within Menu.minMetricsDifference, while Z uses the separate
    /// Menu.maxHeightDifferenceFeet tolerance.
    /// </summary>
    public static bool IsEqual(XYZ point1, XYZ point2)
    {
        if (Math.Abs(point1.X - point2.X) < Menu.minMetricsDifference)
            if (Math.Abs(point1.Y - point2.Y) < Menu.minMetricsDifference)
                if (Math.Abs(point1.Z - point2.Z) < Menu.maxHeightDifferenceFeet) return true;

        return false;
    }
}
