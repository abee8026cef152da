/*
 * Orders a set of Revit walls into chains that can be walked end to end, returning one
 * WallSequence per chain. Walls are first grouped by the line, circle or ellipse their location
 * curves lie on. Each such group is split into runs of walls whose ends touch in plan, and each
 * run is ordered starting from a free end. Runs whose end walls share an endpoint are then merged
 * and walked again. Each resulting chain carries every line group that contributes walls to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ArrangeWalls.BL.Arrange.Data;

internal static class WallGrouper
{
    /// <summary>
    /// With exactly one wall the grouping is skipped, and the wall forms its own chain and its own
    /// line group. An empty input yields an empty list, since no groups are formed.
    /// </summary>
    public static List<WallSequence> BuildSequences(IEnumerable<Wall> walls)
    {
        if (walls.Count().Equals(1))
        {
            return new List<WallSequence>()
            {
                new WallSequence()
                {
                    Sequence = new List<Wall>(){walls.First()},
                    WallGroupsByPrimitives = new List<List<Wall>>(){walls.ToList()}
                }
            };
        }

        // These line groups stay unchanged and are matched against the finished chains at the end.
        List<List<Wall>> wallGroups = GroupByLine(walls);
        #region Vertical combination

        // A line group can hold gapped pieces, e.g. collinear walls from x=0 to 5 and from 8 to
        // 12, so it is split into runs whose ends touch, here two runs.
        List<List<Wall>> wallGroupsByLine = new List<List<Wall>>();
        foreach (List<Wall> wallGroup in wallGroups)
            wallGroupsByLine.AddRange(GroupByConnections(wallGroup));

        // Each run of two or more walls is reordered so that neighbours share an endpoint.
        wallGroupsByLine = GatherVertical(wallGroupsByLine);
        #endregion
        #region Horizontal combination
        // Joins runs from different lines, such as the two legs of an L, when their end walls
        // touch.
        wallGroupsByLine = CombineWalls(wallGroupsByLine);
        // Rechains the merged groups so each one is walked end to end from a free end.
        wallGroupsByLine = GatherVertical(wallGroupsByLine);
        #endregion

        List<WallSequence> wallSequences = new List<WallSequence>();
        foreach (List<Wall> wallGroupByLine in wallGroupsByLine)
        {
            // Picks every line group that shares at least one wall Id with the chain; in the
            // gapped example above, one line group is attached to two sequences.
            List<List<Wall>> wallGroupsByPrimitives = wallGroups.Where(x => x.Any(y=>wallGroupByLine.Any(z=>y.Id.Equals(z.Id)))).ToList();
            
            WallSequence newWallSequence = new WallSequence()
            {
                Sequence = wallGroupByLine,
                WallGroupsByPrimitives = wallGroupsByPrimitives
            };
            wallSequences.Add(newWallSequence);
        }
        return wallSequences;
    }
    /// <summary>
    /// Gather all walls that share common endpoints.
    /// </summary>
    /// <param name="wallGroups"></param>
    private static List<List<Wall>> CombineWalls(List<List<Wall>> wallGroups)
    {
        if (wallGroups.Count < 2)
            return wallGroups;

        // Each pass merges at most one pair and then restarts the scan, so the loop ends once no
        // two chains touch.
        bool canProceed = false;
        do {
            canProceed = false;

            for (int i = 0; i < wallGroups.Count; i++)
            {
                for (int j = i + 1; j < wallGroups.Count; j++)
                {
                    // Only the first and last walls of each chain are compared, and in full 3D, so
                    // walls whose ends differ in Z are not joined here.
                    if (ConnectWallGroups(wallGroups[i], wallGroups[j]))
                    {
                        List<Wall> second = wallGroups[j];
                        // The four branches attach second after the last wall, reversed after it,
                        // before the first wall, or reversed before it; e.g. [A,B] and [C,D] with
                        // B touching D give [A,B,D,C]. ConnectWalls accepts any end of either
                        // wall, so the order is walked again by the following GatherVertical.
                        if (ConnectWalls(wallGroups[i].Last(), second.First()))
                            wallGroups[i].AddRange(second);
                        else if (ConnectWalls(wallGroups[i].Last(), second.Last()))
                            wallGroups[i].AddRange(Enumerable.Reverse(second));
                        else if (ConnectWalls(wallGroups[i].First(), second.Last()))
                            wallGroups[i].InsertRange(0, second);
                        else
                            wallGroups[i].InsertRange(0, Enumerable.Reverse(second));
                        // Removing at j shifts later indices, which is why both loops are left
                        // before scanning again.
                        wallGroups.RemoveAt(j);

                        canProceed = true;
                        break; // Exit the inner loop
                    }
                }

                if (canProceed)
                    break; // Exit the outer loop
            }
        }
        while (canProceed);
        return wallGroups;
    }

    private static List<List<Wall>> GatherVertical(List<List<Wall>> wallGroupsByLine)
    {
        List<List<Wall>> finalGroups = new List<List<Wall>>();
        foreach (List<Wall> wallGroup in wallGroupsByLine)
        {
            // Single walls are kept as they are, and empty groups are dropped because neither
            // branch adds them.
            if (wallGroup.Count().Equals(1))
                finalGroups.Add(wallGroup);
            else if (wallGroup.Count() > 1)
            {
                List<Wall> VerticalCombinedWalls = CombineWalls(wallGroup);
                finalGroups.Add(VerticalCombinedWalls);
            }
        }

        return finalGroups;
    }

    /// <summary>
    /// Check if the start and end points of two walls are connected.
    /// </summary>
    private static bool ConnectWallGroups(IEnumerable<Wall> wallGroup1, IEnumerable<Wall> wallGroup2)
    {
        Wall wall1First = wallGroup1.First();
        Wall wall1Last = wallGroup1.Last();
        Wall wall2First = wallGroup2.First();
        Wall wall2Last = wallGroup2.Last();

        bool isConnected =
            ConnectWalls(wall1First, wall2First) ||
            ConnectWalls(wall1First, wall2Last) ||
            ConnectWalls(wall1Last, wall2First) ||
            ConnectWalls(wall1Last, wall2Last);

        return isConnected;
    }
    /// <summary>
    /// Check if the start and end points of two walls are connected.
    /// </summary>
    private static bool ConnectWalls(Wall wall1, Wall wall2)
    {
        // A wall whose Location is not a LocationCurve gives null here and counts as unconnected.
        Curve curve1 = (wall1.Location as LocationCurve)?.Curve;
        Curve curve2 = (wall2.Location as LocationCurve)?.Curve;

        if (curve1 == null || curve2 == null)
            return false;

        XYZ curve1Start = curve1.GetEndPoint(0);
        XYZ curve1End = curve1.GetEndPoint(1);
        XYZ curve2Start = curve2.GetEndPoint(0);
        XYZ curve2End = curve2.GetEndPoint(1);

        // Unlike the plan-based helpers below, these endpoints keep their Z.
        bool isConnected =
            curve1Start.IsAlmostEqualTo(curve2Start) ||
            curve1Start.IsAlmostEqualTo(curve2End) ||
            curve1End.IsAlmostEqualTo(curve2Start) ||
            curve1End.IsAlmostEqualTo(curve2End);

        return isConnected;
    }

    /// <summary>
    /// Combine walls into a sequence where the current wall's last endpoint shares
    /// the same coordinates as the start or end endpoint of the next wall.
    /// </summary>
    private static List<Wall> CombineWalls(List<Wall> wallGroup)
    {
        List<Wall> wallSequence = new List<Wall>();

        Wall actualWall;
        int currentPoint = -1;
        Wall nextWall = null;

        #region Find a starting point.
        // Looks for the first wall with an end that touches no other wall in plan; that free end
        // becomes the start of the chain.
        foreach (Wall wall in wallGroup)
        {
            nextWall = wall;
            bool isStartFound = false;

            for (int endIndex = 0; endIndex < 2; endIndex++)
            {
                XYZ endPoint0 = GeometryExtensions.WithZ((nextWall.Location as LocationCurve).Curve.GetEndPoint(endIndex), 0d);

                bool isFirstPoint = false;
                foreach (Wall secondWall in wallGroup.Where(x => !x.Id.Equals(wall.Id)))
                {
                    for (int i = 0; i < 2; i++)
                    {
                        XYZ secondEndPoint0 = GeometryExtensions.WithZ((secondWall.Location as LocationCurve).Curve.GetEndPoint(i), 0d);
                        if (endPoint0.IsAlmostEqualTo(secondEndPoint0))
                        {
                            isFirstPoint = true;
                            break;
                        }
                    }
                    if (isFirstPoint)
                        break;
                }

                if (!isFirstPoint)
                {
                    currentPoint = endIndex;
                    isStartFound = true;
                    break;
                }
            }

            if (isStartFound)
                break;
        }
        // When no free end exists, as in a closed ring, the search leaves nextWall on the last
        // wall it examined and currentPoint at -1.
        if (nextWall == null)
        {
            currentPoint = 0;
            nextWall = wallGroup.First();
        }
        else
        {
            // currentPoint now names the end to leave from: a free end at index 0 means the walk
            // leaves through endpoint 1, and the ring case's -1 becomes 0.
            currentPoint = currentPoint.Equals(0) ? 1 : 0;
        }

        #endregion
        // Steps from wall to wall through the shared endpoint, looking only among walls not yet in
        // the chain. Walls off the path, such as a third wall meeting at a junction, are left out
        // of the result.
        do {
            if (wallSequence.Any(x => x.Id.Equals(nextWall.Id)))
                break;

            actualWall = nextWall;
            wallSequence.Add(actualWall);

            //Continue to the next one by finding the one that connects with the end.
            XYZ last = GeometryExtensions.WithZ((actualWall.Location as LocationCurve).Curve.GetEndPoint(currentPoint), 0d);

            nextWall = null;
            foreach (Wall wall in wallGroup.Where(x=> !wallSequence.Any(y=>x.Id.Equals(y.Id))))
            {
                for (int i = 0; i < 2; i++)
                {
                    XYZ endPoint = GeometryExtensions.WithZ((wall.Location as LocationCurve).Curve.GetEndPoint(i), 0d);
                    if (last.IsAlmostEqualTo(endPoint))
                    {
                        // The matched wall is entered at end i, so the walk leaves it through its
                        // other end.
                        currentPoint = (i.Equals(0)) ? 1 : 0;
                        nextWall = wall;
                        break;
                    }
                }
                // A match that is no longer valid in the document keeps the search going; if it is
                // the last match, the walk stops below.
                if (nextWall?.IsValidObject == true)
                    break;
            }
            // Ends the walk when no unvisited wall touches the current end.
            if (nextWall?.IsValidObject != true)
                break;
        } while (true);

        return wallSequence;
    }

    /// <summary>
    /// Flood-fills walls into groups whose curves pass IsSameLine with some member, so membership
    /// is transitive. remainingWalls holds every wall already placed in a group.
    /// </summary>
    private static List<List<Wall>> GroupByLine(IEnumerable<Wall> walls)
    {
        List<List<Wall>> result = new List<List<Wall>>();
        HashSet<ElementId> remainingWalls = new HashSet<ElementId>();

        foreach (var wall in walls)
        {
            if (!remainingWalls.Contains(wall.Id))
            {
                var group = new List<Wall> { wall };
                remainingWalls.Add(wall.Id);
                ProcessWalls(wall, group);
                result.Add(group);
            }
        }

        return result;

        void ProcessWalls(Wall currentWall, List<Wall> group)
        {
            // The query is lazy, so walls claimed by a deeper recursive call are skipped when this
            // loop reaches them. Recursion depth can grow with the group size.
            var unprocessedWalls = walls.Where(w => w.Id != currentWall.Id && !remainingWalls.Contains(w.Id));
            foreach (var otherWall in unprocessedWalls)
            {
                if (IsSameLine(((currentWall.Location as LocationCurve).Curve), ((otherWall.Location as LocationCurve).Curve)))
                {
                    group.Add(otherWall);
                    remainingWalls.Add(otherWall.Id);
                    ProcessWalls(otherWall, group);
                }
            }
        }
    }

    private static bool IsSameLine(Curve a, Curve b)
    {
        // Distances and radii are rounded to 9 decimals before being compared exactly.
        int roundOff = 9;

        // Compare if both are Lines
        if (a is Line lineA && b is Line lineB)
        {
            // Check if the directions are parallel (within tolerance)
            if (!lineA.Direction.IsAlmostEqualTo(lineB.Direction) && !lineA.Direction.IsAlmostEqualTo(lineB.Direction.Negate()))
                return false;
            // Check if the rays are aligned
            XYZ startPoint = GeometryExtensions.WithZ(lineA.GetEndPoint(0), 0d);
            // Line A is extended without end through its start at Z=0, so B matches wherever it
            // lies along that line.
            Line unboundLineA = Line.CreateUnbound(startPoint, lineA.Direction);

            Curve lineCurveA = unboundLineA as Curve;
            Curve lineCurveB = lineB as Curve;

            // Takes the larger distance of B's two flattened ends from that line: A from (0,0) to
            // (10,0) and B from (15,0) to (20,0) give 0 and match; B moved to y=1 gives 1 and does
            // not.
            double endProjectStart = Math.Round(Enumerable.Range(0, 2).Select(i => lineCurveA.Project(GeometryExtensions.WithZ(lineCurveB.GetEndPoint(i), 0d)).Distance).Max(), roundOff);
            return endProjectStart.Equals(0);
        }

        // Compare if both are Arcs
        Arc arcA = a as Arc;
        Arc arcB = b as Arc;
        
        // Arcs match when they lie on the same circle in plan, whatever their angular spans.
        if (arcA != null && arcB != null)
        {
            double radiusA = Math.Round(arcA.Radius, roundOff);
            double radiusB = Math.Round(arcB.Radius, roundOff);

            return radiusA.Equals(radiusB) && 
                GeometryExtensions.WithZ(arcA.Center, 0d).IsAlmostEqualTo(GeometryExtensions.WithZ(arcB.Center, 0d));
        }

        // Compare if both are ellipses
        Ellipse ellipseA = a as Ellipse;
        Ellipse ellipseB = b as Ellipse;

        // Ellipses compare only their two radii and their centre in plan.
        if (ellipseA != null && ellipseB != null)
        {
            double radiusX_A = Math.Round(ellipseA.RadiusX, roundOff);
            double radiusX_B = Math.Round(ellipseB.RadiusX, roundOff);

            double radiusY_A = Math.Round(ellipseA.RadiusY, roundOff);
            double radiusY_B = Math.Round(ellipseB.RadiusY, roundOff);


            bool hasSameRadius = radiusX_A.Equals(radiusX_B) && radiusY_A.Equals(radiusY_B);
            return hasSameRadius && GeometryExtensions.WithZ(ellipseA.Center, 0d).IsAlmostEqualTo(GeometryExtensions.WithZ(ellipseB.Center, 0d));
        }

        // If none of the above conditions are met, assume they are not the same LineStyle
        return false;
    }

    /// <summary>
    /// Uses the same flood fill as GroupByLine, but links walls whose ends touch in plan, so each
    /// group is one connected run within a line group.
    /// </summary>
    private static List<List<Wall>> GroupByConnections(IEnumerable<Wall> walls)
    {
        List<List<Wall>> result = new List<List<Wall>>();
        HashSet<ElementId> remainingWalls = new HashSet<ElementId>();

        foreach (var wall in walls)
        {
            if (!remainingWalls.Contains(wall.Id))
            {
                var group = new List<Wall> { wall };
                remainingWalls.Add(wall.Id);
                ProcessWalls(wall, group);
                result.Add(group);
            }
        }

        return result;

        void ProcessWalls(Wall currentWall, List<Wall> group)
        {
            var unprocessedWalls = walls.Where(w => w.Id != currentWall.Id && !remainingWalls.Contains(w.Id));
            foreach (var otherWall in unprocessedWalls)
            {
                if (IsSameCurve(((currentWall.Location as LocationCurve).Curve), ((otherWall.Location as LocationCurve).Curve)))
                {
                    group.Add(otherWall);
                    remainingWalls.Add(otherWall.Id);
                    ProcessWalls(otherWall, group);
                }
            }
        }
    }

    /// <summary>
    /// True when any end of a coincides with any end of b after dropping Z; overlapping curves that
    /// share no end are not linked.
    /// </summary>
    private static bool IsSameCurve(Curve a, Curve b)
    {
        bool isStartPoint = (GeometryExtensions.WithZ(a.GetEndPoint(0), 0d).IsAlmostEqualTo(GeometryExtensions.WithZ(b.GetEndPoint(0), 0d))) ||
            (GeometryExtensions.WithZ(a.GetEndPoint(0), 0d).IsAlmostEqualTo(GeometryExtensions.WithZ(b.GetEndPoint(1), 0d)));
        bool isEndPoint = (GeometryExtensions.WithZ(a.GetEndPoint(1), 0d).IsAlmostEqualTo(GeometryExtensions.WithZ(b.GetEndPoint(0), 0d))) ||
            (GeometryExtensions.WithZ(a.GetEndPoint(1), 0d).IsAlmostEqualTo(GeometryExtensions.WithZ(b.GetEndPoint(1), 0d)));

        return isStartPoint || isEndPoint;
    }
}
