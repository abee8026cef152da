/*
 * Provides Revit geometry helpers for volumes, heights, lofted solids and toposolid outlines.
 * Volumes are converted between cubic feet and cubic meters. The lowest or highest Z of solids or
 * faces is read from their edge end points. Solids are built by lofting each nesting group of
 * loops along a direction and subtracting the later lofts from the first. Interior loops of a
 * toposolid are found from its top and bottom face perimeters, excluding loops that match its
 * boundary, merging an overlapping pair and dropping equal-area duplicates.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.IFC;
using System;
using System.Collections.Generic;
using System.Linq;

internal static class SolidGeometryTools
{
    public static double ToCubicMeters(double volume)
    {
        // Multiplies by cubic meters per cubic foot, so 10 cubic feet gives 0.283168.
        return volume * 0.0283168;
    }

    public static double ToCubicFeet(double volume)
    {
        // Divides by the same factor, so ToCubicFeet(ToCubicMeters(v)) returns v up to rounding.
        return volume / 0.0283168;
    }

    /// <summary>
    /// Null and zero-volume solids are dropped first; reassigning the parameter does not change the
    /// caller's list. If no points remain, Min and Max throw InvalidOperationException.
    /// </summary>
    public static double GetFaceExtent(this List<Solid> solids, bool maximum)
    {
        solids = solids
        .Where(solid => solid != null)
        .Where(solid => solid.Volume != 0)
        .ToList();

        // Only each edge curve's start point is sampled, so the extent comes from loop vertices
        // rather than points along curved edges.
        List<XYZ> points = solids
        .SelectMany(solid => solid.Faces.Cast<Face>()
        .SelectMany(face => face.GetEdgesAsCurveLoops()
        .SelectMany(loop => loop.Select(curve => curve.GetEndPoint(0)))))
        .ToList(); // flatten it all into a single list instead of lists

        if (!maximum)
        {
            return points.Min(point => point.Z);
        } else
        {
            return points.Max(point => point.Z);
        }
    }

    /// <summary>
    /// Same sampling as the solid overload, with no filtering, so a null face throws.
    /// </summary>
    public static double GetFaceExtent(this List<Face> faces, bool maximum)
    {
        List<XYZ> points = faces
        .SelectMany(face => face.GetEdgesAsCurveLoops())
        .SelectMany(loop => loop.Select(curve => curve.GetEndPoint(0)))
        .ToList();

        if (!maximum)
        {
            return points.Min(point => point.Z);
        } else
        {
            return points.Max(point => point.Z);
        }
    }

    /// <summary>
    /// A failed loft is skipped. If any group ends with no non-zero loft, the whole call returns an
    /// empty list and discards solids already built for earlier groups.
    /// </summary>
    public static List<Solid> CreateSolidsFromLoops(List<CurveLoop> loops, XYZ direction, double distance)
    {
        List<List<CurveLoop>> loopGroups = CurveLoopBuilding.GroupLoopsByNesting(loops);

        List<Solid> solids = new List<Solid>();

        foreach (var loopGroup in loopGroups)
        {
            List<(CurveLoop, Solid)> lofts = new List<(CurveLoop, Solid)>();

            foreach (var loop in loopGroup)
            {
                // The copy is shifted by direction times distance, e.g. direction (0,0,-1) and
                // distance 3 places it 3 units below the original loop.
                CurveLoop movedLoop = CurveLoop.CreateViaTransform(loop, Transform.CreateTranslation(direction * distance));

                try
                {
                    Solid loft = GeometryCreationUtilities.CreateLoftGeometry(new List<CurveLoop> { loop, movedLoop }, new SolidOptions(ElementId.InvalidElementId, ElementId.InvalidElementId));

                    lofts.Add((loop, loft));
                } catch (Exception)
                {
                    // When the group's first loop fails, the remaining loops are not tried, which
                    // leaves that group empty.
                    if (loop == loopGroup[0]) break;
                }
            }

            List<Solid> validLofts = lofts.Select(item => item.Item2).Where(solid => solid.Volume != 0).ToList();

            if (!CollectionChecks.HasItems(validLofts))
            {
                return new List<Solid>();
            }

            // The first valid loft is the base; each later loft is subtracted from it, and a
            // difference that throws is ignored, leaving the base unchanged.
            Solid result = validLofts[0];

            for (int i = 1; i < validLofts.Count; i++)
            {
                try
                {
                    result = BooleanOperationsUtils.ExecuteBooleanOperation(result, validLofts[i], BooleanOperationsType.Difference);
                } catch (Exception) { }
            }

            solids.Add(result);
        }

        return solids;
    }

    public static List<CurveLoop> GetToposolidOutline(Toposolid topo)
    {
        var faceSets = new List<List<Face>>();

        faceSets.Add(HostObjectUtils.GetBottomFaces(topo).Select(reference => (Face)topo.GetGeometryObjectFromReference(reference)).ToList());
        faceSets.Add(HostObjectUtils.GetTopFaces(topo).Select(reference => (Face)topo.GetGeometryObjectFromReference(reference)).ToList());

        List<CurveLoop> loops = new List<CurveLoop>();

        foreach (var faces in faceSets)
        {
            // An edge shared by two faces of the set appears twice by Id and is removed, so only
            // the perimeter edges of the face set are chained into loops.
            List<Curve> boundaryCurves = faces
                        .SelectMany(face => face.EdgeLoops.Cast<EdgeArray>().SelectMany(edgeLoop => edgeLoop.Cast<Edge>()))
                        .GroupBy(edge => edge.Id)
                        .Where(group => group.Count() == 1)
                        .Select(group => group.First())
                        .Select(edge => edge.AsCurve())
                        .ToList();

            var faceLoops = CurveLoopBuilding.GroupLoopsByNesting(CurveLoopBuilding.ChainCurvesIntoLoops(boundaryCurves).ToList())
                        .Where(group => group.Any())
                        .SelectMany(group => group)
                        .ToList();

            loops.AddRange(faceLoops);
        }

        loops = loops.Select(loop => CurveSampling.FlattenLoop(loop, 0)).ToList();
        // Boundary loops are flattened the same way as the face loops so the two can be compared
        // by position.
        var boundary = CurveSampling.GetBoundaryLoops(topo).Select(loop => CurveSampling.FlattenLoop(loop, 0)).ToList(); // loops only contains the topo's boundary

        boundary = CurveLoopBuilding.GroupLoopsByNesting(boundary).Where(group => group.Any()).SelectMany(group => group).ToList();

        var innerLoops = new List<CurveLoop>();

        foreach (var loop in loops)
        {
            var matched = false;

            // A loop's reference point is the lowest of its curve midpoints (normalized parameter
            // 0.5), with Z set to 0. A loop whose point lies within 0.0328 of any boundary loop's
            // point is treated as the outer boundary and excluded.
            var point = CurveSampling.WithZ(loop.Select(curve => curve.Evaluate(0.5, true)).OrderBy(p => p.Z).First(), 0d);

            foreach (var boundaryLoop in boundary)
            {
                var boundaryPoint = CurveSampling.WithZ(boundaryLoop.Select(curve => curve.Evaluate(0.5, true)).OrderBy(p => p.Z).First(), 0d);

                if (point.DistanceTo(boundaryPoint) < 0.03280839895013123)
                {
                    matched = true;
                    break;
                }
            }

            if (!matched)
            {
                innerLoops.Add(loop);
            }
        }

        if (!CollectionChecks.HasItems(innerLoops))
        {
            return new List<CurveLoop>();
        }

        var result = new List<CurveLoop>();

        // Loops are keyed by the X and Y of their reference point; a key shared by more than one
        // loop, such as a top and bottom copy, contributes only its first loop.
        var groups = innerLoops
            .Select(loop => (loop.Select(curve => curve.Evaluate(0.5, true)).OrderBy(p => p.Z).FirstOrDefault() ?? XYZ.Zero, loop))
            .ToList()
            .GroupBy(item => new Pair<double, double>(item.Item1.X, item.Item1.Y))
            .ToList();

        foreach (var group in groups)
        {
            if (group.Count() > 1) result.Add(group.First().Item2);
        }

        groups = groups.Where(group => group.Count() == 1).ToList();

        if (!CollectionChecks.HasItems(groups)) return result;

        innerLoops = groups.SelectMany(group => group).Select(item => item.Item2).ToList();

        // A single unpaired loop is returned without being added.
        if (innerLoops.Count < 2) return result;

        var replacedLoops = new List<CurveLoop>();
        var overlapLoops = new List<CurveLoop>();

        // With exactly two unpaired loops, each is extruded by a thin height and the two are
        // intersected. If the intersection has an upward planar face, both loops are replaced by
        // that face's first loop. Three or more loops are all kept unchanged, and any exception
        // leaves the two loops as they were.
        if (innerLoops.Count.Equals(2))
        {
            try
            {
                Solid first = GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { innerLoops[0] }, XYZ.BasisZ, 0.0032808398950131233);
                Solid second = GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { innerLoops[1] }, XYZ.BasisZ, 0.0032808398950131233);

                Solid overlap = BooleanOperationsUtils.ExecuteBooleanOperation(first, second, BooleanOperationsType.Intersect);

                if (overlap != null && overlap.Faces.Size > 0 && overlap.Faces[0].Area > 0)
                {
                    PlanarFace topFace = overlap.Faces.Cast<Face>().Where(face => face is PlanarFace).Cast<PlanarFace>().Where(face => face.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ)).FirstOrDefault();

                    if (topFace != null)
                    {
                        replacedLoops.Add(innerLoops[0]);
                        replacedLoops.Add(innerLoops[1]);
                        overlapLoops.Add(topFace.GetEdgesAsCurveLoops().FirstOrDefault());
                    }
                }
            } catch (Exception) { }
        }

        foreach (var loop in replacedLoops)
            innerLoops.Remove(loop);

        foreach (var loop in overlapLoops)
            innerLoops.Add(loop);

        result.AddRange(innerLoops);

        // Loops with exactly equal computed area collapse to the first one, even when they lie at
        // different places.
        result = result
            .GroupBy(loop => ExporterIFCUtils.ComputeAreaOfCurveLoops(new List<CurveLoop> { loop }))
            .Select(group => group.First())
            .ToList();

        return result;
    }
}
