/*
 * Splits a triangulated surface into groups of edge-connected triangles that face the same way,
 * and returns the border lines each group's triangles share with one another. The triangles are
 * refined first. Each border line is then mapped to the triangles holding an equal line, and that
 * map drives a flood fill that builds the groups. Finally each group's repeated borders are
 * collected, and equal lines from different groups are merged into one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class TriangleOutlineBuilder : LineProvider
{
    private readonly ITriangleRefiner triangleRefiner;
    private Document document;

    public TriangleOutlineBuilder(ITriangleRefiner refiner)
    {
        triangleRefiner = refiner;
    }

    public IList<IRevitLine> BuildOutlineLines(Document document, IList<ITriangle> triangles)
    {
        SetDocument(document);
        // Every later step works on the refined list, so all dictionary keys are that list's own
        // border objects.
        var refined = RefineTriangles(triangles);

        var lineToTriangles = BuildAdjacency(refined);

        var groups = GroupByNormal(refined, lineToTriangles);

        return CollectOutlineLines(groups);
    }

    private IList<ITriangle> RefineTriangles(IList<ITriangle> triangles)
    {
        // The refiner gets a tolerance of 1E-05 and the flag set to true.
        return triangleRefiner.Refine(triangles, 1E-05, true);
    }

    private IList<IRevitLine> CollectOutlineLines(IList<IList<ITriangle>> groups)
    {
        // RevitLineComparer collapses equal lines, so an edge produced by several groups appears
        // once.
        return groups.SelectMany(GetSharedLines)
            .Distinct(new RevitLineComparer()).ToList();
    }

    private IList<IRevitLine> GetSharedLines(IList<ITriangle> group)
    {
        // Example: two grouped triangles sharing one edge give six borders; the shared pair forms
        // a group of two and both copies pass, while the four single lines drop out.
        return group.SelectMany(triangle => triangle.Borders)
            .GroupBy(line => line, new RevitLineComparer())
            .Where(lines => lines.Count() > 1)
            .SelectMany(lines => lines)
            .ToList();
    }

    private IList<IList<ITriangle>> GroupByNormal(IList<ITriangle> triangles, Dictionary<IRevitLine, IList<ITriangle>> lineToTriangles)
    {
        // A triangle leaves this set once grouped, so each triangle ends in exactly one group and
        // the outer loop ends.
        var remainingTriangles = triangles.ToHashSet();

        var groups = new List<IList<ITriangle>>();

        while (remainingTriangles.Any())
        {
            var seed = remainingTriangles.FirstOrDefault();
            RemoveTriangle(remainingTriangles, seed);

            var group = new List<ITriangle> { seed };

            var basisNormal = seed.TransformInversed?.BasisZ;

            // A triangle without a transform becomes a one-member group and is never expanded.
            if (basisNormal == null)
            {
                groups.Add(group);
                continue;
            }

            var pending = new Stack<ITriangle>();

            pending.Push(seed);

            while (pending.Any())
            {
                var current = pending.Pop();

                var neighbours = GetNeighbours(current, lineToTriangles);

                // The current triangle is listed under its own lines but is already removed, so it
                // is filtered out here.
                var candidates = neighbours.Where(triangle => remainingTriangles.Contains(triangle));

                var matching = candidates
                    .Where(triangle =>
                    {
                        var normal = triangle.TransformInversed?.BasisZ;

                        // Neighbours are compared with the seed's normal, not the current
                        // triangle's; (0,0,1) and (0,2E-8,1) differ by 2E-8 in Y, so they are not
                        // joined.
                        return normal != null &&
                               Math.Abs(normal.X - basisNormal.X) < 1E-8 &&
                               Math.Abs(normal.Y - basisNormal.Y) < 1E-8 &&
                               Math.Abs(normal.Z - basisNormal.Z) < 1E-8;
                    })
                    .ToList();

                group.AddRange(matching);

                foreach (var triangle in matching)
                {
                    // Removing before pushing keeps a triangle from being pushed twice.
                    RemoveTriangle(remainingTriangles, triangle);

                    pending.Push(triangle);
                }
            }

            groups.Add(group);
        }

        return groups;
    }

    private IList<ITriangle> GetNeighbours(ITriangle triangle, Dictionary<IRevitLine, IList<ITriangle>> lineToTriangles)
    {
        // Indexing throws KeyNotFoundException if a border is not a key; CreateLineMap adds every
        // refined border.
        return triangle.Borders
            .SelectMany(line => lineToTriangles[line])
            .Distinct()
            .ToList();
    }

    private void RemoveTriangle(HashSet<ITriangle> triangles, ITriangle triangle)
    {
        if (triangles.Contains(triangle))
        {
            triangles.Remove(triangle);
        }
    }

    private Dictionary<IRevitLine, IList<ITriangle>> BuildAdjacency(IList<ITriangle> triangles)
    {
        var lineToTriangles = CreateLineMap(triangles);

        // Equal lines are found with RevitLineComparer here, not with the dictionary's own key
        // equality.
        foreach (var lines in triangles
                     .SelectMany(triangle => triangle.Borders)
                     .GroupBy(line => line, new RevitLineComparer())
                     .Where(sameLines => sameLines.Count() > 1)
                     .ToList())
        {
            // This loop's body is the nested foreach. Each line in a shared set gains the owner of
            // every other line: for an edge shared by A and B, A's list becomes [A, B] and B's
            // becomes [B, A].
            foreach (var pivot in lines)

            foreach (var other in lines.Where(line => !line.Equals(pivot)).ToList())
            {
                var neighbour = lineToTriangles[other].FirstOrDefault();

                if (!lineToTriangles[pivot].Contains(neighbour))
                {
                    lineToTriangles[pivot].Add(neighbour);
                }
            }
        }

        return lineToTriangles;
    }

    private Dictionary<IRevitLine, IList<ITriangle>> CreateLineMap(IList<ITriangle> triangles)
    {
        var lineToTriangles = new Dictionary<IRevitLine, IList<ITriangle>>();
        foreach (var triangle in triangles)
        {
            foreach (var line in triangle.Borders)
            {
                // Add throws ArgumentException if a border equals an existing key under the line's
                // default equality.
                lineToTriangles.Add(line, new List<ITriangle> { triangle });
            }
        }

        return lineToTriangles;
    }

    private void SetDocument(Document document)
    {
        // Each build call overwrites the stored document.
        this.document = document;
    }
}
