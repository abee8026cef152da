/*
 * Splits a list of Revit faces into groups that are connected through shared edges. Collect
 * repeatedly takes any face still in the shared remaining set. Expand then grows that face's group
 * breadth-first through the faces on either side of each edge, and removes every face it adds from
 * remaining. Each input face therefore lands in exactly one group, and an empty list yields no
 * groups.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.ConnectedFaceCollectorNS;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class FaceGroupCollector : IConnectedFaceCollector
{
    public IList<IList<Face>> Collect(IList<Face> faces)
    {
        var remaining = new HashSet<Face>(faces);
        var groups = new List<IList<Face>>();
        while (remaining.Any())
        {
            var seed = remaining.First();
            remaining.Remove(seed);
            var group = CollectGroup(seed, remaining);
            groups.Add(group);
        }
        return groups;
    }

    private IList<Face> CollectGroup(Face seed, HashSet<Face> remaining)
    {
        var group = new HashSet<Face> { seed };
        Expand(seed, group, remaining);
        return group.ToList();
    }

    private void Expand(Face seed, HashSet<Face> group, HashSet<Face> remaining)
    {
        var queue = new Queue<Face>();
        queue.Enqueue(seed);
        while (queue.Any())
        {
            var face = queue.Dequeue();
            var edges = GetEdges(face);
            foreach (var neighbor in GetNeighbors(edges, group, remaining))
            {
                group.Add(neighbor);
                remaining.Remove(neighbor);
                queue.Enqueue(neighbor);
            }
        }
    }

    /// <summary>
    /// Each edge names up to two adjacent faces, and a face counts only if it is still in the input
    /// set and not yet grouped. ToList fixes the result before the caller changes group and
    /// remaining.
    /// </summary>
    private IEnumerable<Face> GetNeighbors(IList<Edge> edges, HashSet<Face> group, HashSet<Face> remaining)
    {
        return edges
            .SelectMany(x => new[] { x.GetFace(0), x.GetFace(1) })
            .Where(remaining.Contains)
            .Where(x => !group.Contains(x))
            .ToList();
    }

    private IList<Edge> GetEdges(Face face)
    {
        return face.EdgeLoops.Cast<EdgeArray>().SelectMany(x => x.Cast<Edge>()).ToList();
    }
}
