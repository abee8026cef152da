using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.LineNS;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// The walk: from each line not yet taken, forward through its end vertex to the next line not taken there, until
/// the chain comes back to its first vertex or finds no line to go on with. Each chain is one group.
/// </summary>
internal sealed partial class PathWalker
{
    public IList<IList<IRevitLine>> GroupLoops(Document document, IList<VertexNode> vertices, IList<ConnectedLine> lines)
    {
        document_ = document;
        // Each line's place in the chain that took it.
        apoloTriForChain_ = new Dictionary<ConnectedLine, int>();
        var loops = new List<IList<IRevitLine>>();
        foreach (var first in lines)
        {
            if (apoloTriForChain_.ContainsKey(first) || tasksController_.IsReleased())
                continue;
            loops.Add(Walk(first, lines));
        }
        return loops;
    }

    public IList<SurfaceLoop> getEfDM(Document document, IList<VertexNode> vertices)
    {
        return getEiDMFR(document, vertices).Select(loop => new SurfaceLoop(document, loop)).ToList();
    }

    /// <summary>The walk over the lines that meet at the vertices (each line once).</summary>
    public IList<IList<IRevitLine>> getEiDMFR(Document document, IList<VertexNode> vertices)
    {
        return GroupLoops(document, vertices, vertices.SelectMany(v => v.GetEdges()).Distinct().ToList());
    }

    private IList<IRevitLine> Walk(ConnectedLine first, IList<ConnectedLine> lines)
    {
        var chain = new List<IRevitLine>();
        var start = first.GetEndpoint(Direction.Forward);
        var line = first;
        var from = start;
        while (line != null)
        {
            apoloTriForChain_[line] = chain.Count;
            chain.Add(from.Equals(line.GetEndpoint(Direction.Forward)) ? line.Line() : line.Line().CreateReversed());
            var next = from.Equals(line.GetEndpoint(Direction.Forward)) ? line.GetOpposite(Direction.Forward) : line.GetEndpoint(Direction.Forward);
            if (next.Equals(start))
                break;
            from = next;
            line = next.GetEdges().FirstOrDefault(e => lines.Contains(e) && !apoloTriForChain_.ContainsKey(e));
        }
        return chain;
    }
}
