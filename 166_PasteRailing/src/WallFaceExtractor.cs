/*
 * Finds the upward-facing faces of a wall's largest solid, and thins point sequences by dropping
 * or merging points where consecutive segments slope alike. Face selection reads the wall geometry
 * and removes the exterior and interior side faces. It then keeps the faces whose normal Z lies
 * between ToleranceSettings.MinUpwardNormalZ and 1. Both MergeCollinearSegments overloads convert
 * each segment's angle from the vertical axis to degrees and treat a difference of at most 5
 * degrees as the same slope. ArePointsEqual compares points with a fixed X/Y tolerance and a
 * configurable Z tolerance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

// ReSharper disable CompareOfFloatsByEqualityOperator

internal static class WallFaceExtractor
{
    // ReSharper disable once InconsistentNaming
    public static List<Face> GetUpFacingWallFaces(Wall wall)
    {
        var geomOptions = new Options
            { ComputeReferences = true, IncludeNonVisibleObjects = true };
        var solids = ((Element)wall).get_Geometry(geomOptions)
            .OfType<Solid>();
        // Only the solid with the largest surface area is searched; if the wall yields no solid
        // this is null and no faces are returned.
        var largestFace = solids.OrderByDescending(x => x.SurfaceArea)
            .FirstOrDefault();
        if (largestFace == null) return new List<Face>();
        var extFaces = largestFace.Faces.Cast<Face>().ToList();
        // Side faces of both shell layers are resolved to Face objects and subtracted, so only the
        // solid's remaining faces reach the normal test.
        var intFaces = new List<ShellLayerType> { ShellLayerType.Exterior, ShellLayerType.Interior }
            .SelectMany(x => HostObjectUtils.GetSideFaces(wall, x)
                .Select(r => wall.GetGeometryObjectFromReference(r) as Face))
            .ToList();
        var extrudedFaces =
            extFaces
                .Except(intFaces)
                .ToList();
        var topFaces = new List<Face>();

        foreach (var face in extrudedFaces)
        {
            // The normal is sampled at UV (0,0) only: a normal Z of 0.8 passes, while a vertical
            // face (0) or a downward face (-1) is rejected.
            var vec = face.ComputeNormal(new UV());
            var isTop =
                (Math.Round(vec.Z, 3) <= 1) &&
                (Math.Round(vec.Z, 3) >= ToleranceSettings.MinUpwardNormalZ);

            if (isTop)
                topFaces.Add(face);
        }

        return
            topFaces
                .ToHashSet()
                .ToList();
    }

    public static List<XYZ> MergeCollinearSegments(List<XYZ> ptsList)
    {
        if (ptsList.Count <= 2) return ptsList;
        var ptsToRemove = new List<XYZ>();

        for (var i = 1; i < ptsList.Count - 1; i++)
        {
            // Only the angle from vertical is compared, in degrees. A segment along X followed by
            // one along Y gives 90 for both, so the middle point is dropped even though the path
            // turns in plan.
            var x1 = 57.29577951308232 * ptsList[i].Subtract(ptsList[i - 1]).Normalize().AngleTo(XYZ.BasisZ);
            var x2 = 57.29577951308232 * ptsList[i + 1].Subtract(ptsList[i]).Normalize().AngleTo(XYZ.BasisZ);
            var dif = Math.Abs(x1 - x2);
            if (!(dif <= 5)) continue;
            ptsToRemove.Add(ptsList[i]);
        }

        ptsList = ptsList.Except(ptsToRemove).ToList();

        return ptsList;
    }

    // ReSharper disable once InconsistentNaming
    public static List<(bool, List<(double, XYZ)>)> MergeCollinearSegments(
        List<(bool, List<(double, XYZ)>)> tuplesList)
    {
        if (!tuplesList.Any())
            return new List<(bool, List<(double, XYZ)>)>();

        // Tuples flagged false are discarded first, and each remaining tuple is represented by its
        // first point when slopes are compared.
        tuplesList = tuplesList.Where(x => x.Item1).ToList();
        for (var i = 1; i < tuplesList.Count - 1; i++)
        {
            var currentPlane = tuplesList[i - 1];
            var currentTuple = tuplesList[i];
            var nextPlane = tuplesList[i + 1];
            var x1 = 57.29577951308232 * currentTuple.Item2.First().Item2
                .Subtract(currentPlane.Item2.First().Item2).Normalize().AngleTo(XYZ.BasisZ);
            var x2 = 57.29577951308232 * nextPlane.Item2.First().Item2.Subtract(currentTuple.Item2.First().Item2)
                .Normalize().AngleTo(XYZ.BasisZ);
            var dif = Math.Abs(x1 - x2);
            if (!(dif <= 5)) continue;
            // On a match, the previous tuple now spans from its own first point to the next
            // tuple's last point. The two absorbed tuples are removed, and i steps back so the
            // merged tuple is tested again against its new neighbour.
            tuplesList[i - 1] = (currentPlane.Item1, new List<(double, XYZ)>
            {
                currentPlane.Item2.First(), nextPlane.Item2.Last()
            });

            tuplesList.Remove(currentTuple);
            tuplesList.Remove(nextPlane);
            i -= 1;
        }

        // When exactly two tuples are left, each one's own first-to-last slope is compared, and a
        // matching pair collapses into a single tuple.
        if (tuplesList.Count.Equals(2))
        {
            var currentProfile = tuplesList.First();
            var nextProfile = tuplesList.Last();
            var x1 = 57.29577951308232 *
                     currentProfile.Item2.Last().Item2.Subtract(currentProfile.Item2.First().Item2).Normalize()
                         .AngleTo(XYZ.BasisZ);
            var x2 = 57.29577951308232 *
                     nextProfile.Item2.Last().Item2.Subtract(nextProfile.Item2.First().Item2).Normalize()
                         .AngleTo(XYZ.BasisZ);
            var dif = Math.Abs(x1 - x2);
            if (dif <= 5)
            {
                currentProfile =
                    (currentProfile.Item1,
                        new List<(double, XYZ)> { currentProfile.Item2.First(), nextProfile.Item2.Last() });
                tuplesList = new List<(bool, List<(double, XYZ)>)> { currentProfile };
            }
        }

        return tuplesList;
    }

    // ReSharper disable once InconsistentNaming
    public static bool ArePointsEqual(XYZ pt01, XYZ pt02)
    {
        // X and Y must differ by strictly less than 0.001, while Z uses the larger shared
        // AlignmentTolerance.
        if (!(Math.Abs(pt01.X - pt02.X) < 0.001)) return false;
        if (!(Math.Abs(pt01.Y - pt02.Y) < 0.001)) return false;
        return Math.Abs(pt01.Z - pt02.Z) < ToleranceSettings.AlignmentTolerance;
    }
}
