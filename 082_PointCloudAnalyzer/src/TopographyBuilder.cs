/*
 * Turns point samples into Revit terrain elements. ComputeSamplePoints collects points through a
 * section builder. PartitionPoints splits them into strips along one side of their minimal
 * bounding rectangle, and the strips share section points at their borders.
 * CreateTopographySurfaces builds one TopographySurface per strip before Revit 2024, or Toposolids
 * from 2024 on, all inside one transaction group. FindInstanceSolid returns a copy of the solid
 * held by the contour family instance in SessionState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using PointCloudAnalyzer.Analysis;
using AlignmentCreator.Geometry.Triangulation.Delaunay.Interfaces;
using AlignmentCreator.Others.MinimumBoundingBox;
using g3;
using DMesh3 = g3.DMesh3;
using Vector2d = AlignmentCreator.Others.MinimumBoundingBox.Vector2d;

namespace PointCloudAnalyzer; // the point cloud tool's own classes: other parts hold global classes of the same names

internal static class TopographyBuilder
{
    /// <summary>
    /// Receives the builder's WasCancelled flag after each run that completes. A run that throws
    /// leaves the previous value unchanged.
    /// </summary>
    public static bool LastSucceeded = false;

    public static List<XYZ> ComputeSamplePoints(PointCloudAnalysis a, bool b, int c, int d)
    {
        try
        {
            var builder = new PointCloudSectionBuilder(a, b, c, d);
            LastSucceeded = builder.WasCancelled;
            return builder.ResultPoints;
        }
        catch (Exception)
        {
            return new List<XYZ>();
        }
    }


    public static Solid FindInstanceSolid()
    {
        Solid a = null;
        try
        {
            if (SessionState.ContourInstance?.IsValidObject == true)
            {
                var b = SessionState.ContourInstance.get_Geometry
                    (new Options { ComputeReferences = true, IncludeNonVisibleObjects = true });
                // If the geometry has no GeometryInstance, c is null and the next call throws into
                // the catch, so the method returns null.
                var c = b.Where(s => s is GeometryInstance).Cast<GeometryInstance>().FirstOrDefault();

                a = c.GetInstanceGeometry().Where(s => s is Solid).Cast<Solid>().Where(s => s?.IsValidObject == true)
                    .FirstOrDefault();
            }
        }
        catch
        {
        }

        if (a != null)
        {
            try
            {
                // The clone gives the caller a solid separate from the element's geometry. If
                // cloning fails, the uncloned solid is returned instead.
                a = SolidUtils.Clone(a);
            }
            catch
            {
            }
        }

        return a;
    }

    public static List<Element> CreateTopographySurfaces(Document a, List<XYZ> b, int c, int d)
    {
        var g = PartitionPoints(b, c, d);
        var e = new List<Element>();

        using (var f = new TransactionGroup(a))
        {
            f.Start(ResourceStrings.GetString(
                1498863550));

            // VersionNumber holds the release as text. For example, "2023" parses below 2024 and
            // takes the TopographySurface path.
            if (int.Parse(a.Application.VersionNumber) < 2024)
            {
                foreach (var h in g)
                {
                    using (var i = new Transaction(a))
                    {
                        // Each strip gets its own transaction and failure preprocessor. A strip
                        // that fails is rolled back and skipped, while the strips before it stay
                        // committed.
                        i.GetFailureHandlingOptions().SetFailuresPreprocessor(new FailurePreprocessor());
                        i.Start(ResourceStrings.GetString(1498863511));

                        try
                        {
                            var surface = TopographySurface.Create(a, h);
                            e.Add(surface);
                            i.Commit();
                        }
                        catch (Exception)
                        {
                            i.RollBack();
                        }
                    }
                }
            }
            else
            {
                try
                {
                    // From 2024 on, all strips are passed at once with the level and element type
                    // stored in SessionState. Any failure leaves the list without toposolids.
                    var toposolids = ToposolidHelper.CreateToposolids(a, g, SessionState.TargetLevel, SessionState.TargetElementType);
                    e.AddRange(toposolids);
                }
                catch
                {
                }
            }
            // Assimilate merges all the inner transactions into one undo step.
            f.Assimilate();
        }


        var r = e.Where(s => s != null).ToList();
        return r;
    }

    /// <summary>
    /// A value of b above zero turns on striping, and c is the strip size at which the next point
    /// starts a new strip. Otherwise all points form one strip. The returned strips are ordered
    /// from fewest to most points.
    /// </summary>
    public static List<List<XYZ>> PartitionPoints(List<XYZ> a, int b, int c)
    {
        var d = new List<List<XYZ>> { new List<XYZ>() };

        if (b > 0)
        {
            var f = MeshPlaneSlicer
                .ToMesh(
                    new DelaunayTriangulator(a.Select<XYZ, IPoint>(s => GeometryExtensions.ToDelaunayPoint(s)).ToArray()));
            var g = MinimalBoundingBox.Calculate(a.Select(s => new Vector2d(s.X, s.Y))
                .ToArray());
            var h = g.Points.Select(s => new XYZ(s.X, s.Y, 0)).ToList();
            // Using the rectangle corners h0, h1 and h2, j runs along edge h1→h0 and i runs along
            // edge h1→h2. Both lie in the XY plane because the corners were given Z 0.
            var i = h[2].Subtract(h[1]).Normalize();
            var j = h[0].Subtract(h[1]).Normalize();

            var planeTransform = Transform.Identity;
            planeTransform.set_Basis(0, j);
            planeTransform.set_Basis(1, i);
            planeTransform.set_Basis(2, XYZ.BasisZ);

            // Points are expressed in the rectangle's frame and sorted by their coordinate along
            // i, so consecutive strips follow each other across the rectangle.
            var m = a.Select(s => planeTransform.OfPoint(s)).OrderBy(s => s.Y).ToList();
            for (var n = 0; n < m.Count; n++)
            {
                var o = planeTransform.Inverse.OfPoint(m[n]);

                // A strip's count includes its section points, so a strip can end up holding more
                // than c points.
                if (d.Last().Count < c)
                {
                    d.Last().Add(o);
                }
                else
                {
                    // At a strip boundary the mesh is sliced by a plane through the current point
                    // with normal i, and the section points go into both neighbouring strips so
                    // their edges meet.
                    var q = new Plane3d(
                        GeometryExtensions.ToVector3d(i), GeometryExtensions.ToVector3d(o));
                    var r = MeshPlaneSlicer.SectionPoints(f, q).Select(p => GeometryExtensions.ToXyz(p))
                        .ToList();
                    d.Last().AddRange(r);
                    d.Add(new List<XYZ> { o });
                    d.Last().AddRange(r);
                }
            }
        }
        else
        {
            // When b is zero or negative, d becomes [[], a]. The filter below drops the empty
            // list, leaving [a] when a has at least three points.
            d.Add(a);
        }

        return d.Select(ws => ws.ToList())
            .ToList().OrderBy(s => s.Count)
            .ToList().Where(s =>
            {
                try
                {
                    // Null strips and strips with fewer than three points, including the initial
                    // empty list, are removed.
                    return s?.Count >= 3;
                }
                catch
                {
                    return false;
                }
            })
            .ToList();
    }
}
