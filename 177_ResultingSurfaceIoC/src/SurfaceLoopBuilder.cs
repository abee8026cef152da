/*
 * Builds a vertex graph from a set of Revit lines and passes its connected parts to a loop grouper
 * to produce surface loops, regions or point lists. The constructor does all the graph work once.
 * Distinct tessellation points become indexed vertices, and each input line becomes an edge
 * between its two end vertices. Vertices left with too few edges are peeled away repeatedly, and
 * what remains is split into connected groups stored for the public queries. GetLoops, GetRegions
 * and GetLinesWithEnvPointList run over those stored groups, while GetSegments looks lines up in
 * the line-to-edge map filled during construction.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;
using System.Linq;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

class SurfaceLoopBuilder
{
    /// <summary>
    /// Connected vertex groups computed once in the constructor; each query method iterates these.
    /// </summary>
    private readonly IList<IList<VertexNode>> lainesDireitasAgrupadas;
    private readonly Document doc;
    private readonly ILineLoopGrouper getEntities;
    /// <summary>
    /// Maps each input line to its edge; filled by getFreeFerroVertices, where Add throws if the
    /// same line occurs twice in the list.
    /// </summary>
    private readonly Dictionary<IRevitLine, ConnectedLine> dictLinesAndEnvLines;

    /// <summary>
    /// The lines' vertex graph: dangling chains peeled off, with simplify the straight pairs merged, the rest split
    /// into connected groups that the container's loop grouper walks.
    /// </summary>
    public SurfaceLoopBuilder(Document doc, IList<IRevitLine> lines, bool simplify)
    {
        this.doc = doc;
        getEntities = DependencyContainer.GetLineLoopGrouper();
        dictLinesAndEnvLines = new Dictionary<IRevitLine, ConnectedLine>();
        // Order matters: the edge map must be filled and dangling vertices pruned before
        // simplification and grouping see the graph.
        IList<VertexNode> vertices = function(getFreeFerroVertices(getEndPoints(lines), lines));
        if (simplify)
            vertices = selecionaVerticesOutrasLinhasCurvas(vertices);
        lainesDireitasAgrupadas = separaLinhasCurvasPorGrupos(vertices);
    }

    /// <summary>
    /// A vertex that IsStraightPair reports is asked to merge its two edges and is then left out;
    /// every other vertex passes through in its original order.
    /// </summary>
    private IList<VertexNode> selecionaVerticesOutrasLinhasCurvas(IList<VertexNode> envLines)
    {
        IList<VertexNode> newLst = new List<VertexNode>();

        foreach (var envLine in envLines)
        {
            if (!envLine.IsStraightPair())
            {
                newLst.Add(envLine);
                continue;
            }

            envLine.MergeCollinearEdges();
        }

        return newLst;
    }

    /// <summary>
    /// Splits the vertices into connected components; each seed is whatever the hash set yields
    /// first, so neither the group order nor the order inside a group is fixed.
    /// </summary>
    private IList<IList<VertexNode>> separaLinhasCurvasPorGrupos(IList<VertexNode> envLines)
    {
        IList<IList<VertexNode>> grupos = new List<IList<VertexNode>>();

        HashSet<VertexNode> lnsNoGroup = new HashSet<VertexNode>(envLines);

        while (lnsNoGroup.Any())
        {
            VertexNode firstLn = lnsNoGroup.FirstOrDefault();
            lnsNoGroup.Remove(firstLn);

            List<VertexNode> grupoLn = new List<VertexNode> {firstLn};
            getLinesWithTheSameCurveIndex(firstLn, grupoLn, lnsNoGroup);

            grupos.Add(grupoLn);
        }

        return grupos;
    }

    /// <summary>
    /// Breadth-first walk from ln: a neighbor counts only while it is still in allLines, and it is
    /// removed before being queued, so each vertex joins exactly one group once and the walk ends.
    /// Vertices already removed by pruning or simplification are not walked through.
    /// </summary>
    private void getLinesWithTheSameCurveIndex(VertexNode ln, IList<VertexNode> grupo, HashSet<VertexNode> allLines)
    {
        Queue<VertexNode> processLns = new Queue<VertexNode> { };
        processLns.Enqueue(ln);
        while (processLns.Any())
        {
            List<VertexNode> linesWithTheCurveIndex = processLns.Dequeue().GetNeighbors().Where(allLines.Contains).ToList();
            foreach (VertexNode foundLn in linesWithTheCurveIndex)
            {
                allLines.Remove(foundLn);
                grupo.Add(foundLn);
            }

            foreach (VertexNode foundLn in linesWithTheCurveIndex) processLns.Enqueue(foundLn);
        }
    }

    private IList<VertexNode> getFreeFerroVertices(IList<EnvPoint> envPoints, IList<IRevitLine> revitLines)
    {
        // Vertex indices follow the order of the distinct point list, so three points get indices
        // 0, 1 and 2.
        Dictionary<EnvPoint, VertexNode> dictPointAndVertex = envPoints.Select((point,id)  => (point, id))
            .ToDictionary(it => it.point, it => new VertexNode(it.point, it.id));

        foreach (IRevitLine revitLine in revitLines)
        {
            // Both end points must be among the tessellated points; a missing one makes the
            // dictionary indexer throw KeyNotFoundException.
            List<VertexNode> vertices = Enumerable.Range(0, 2).Select(revitLine.GetEndPoint).Select(point => dictPointAndVertex[point]).ToList();
            ConnectedLine ln = new ConnectedLine(vertices[0], vertices[1]);
            dictLinesAndEnvLines.Add(revitLine, ln);
            foreach (var vertex in vertices)
            {
                vertex.AddEdge(ln);
            }
        }

        return dictPointAndVertex.Select(pair => pair.Value).ToList();
    }

    private IList<EnvPoint> getEndPoints(IList<IRevitLine> revitLines)
    {
        // Tessellated points of all lines with duplicates removed by EnvPoint equality, so lines
        // meeting at an end share one vertex.
        return revitLines.SelectMany(i => i.Tessellate()).ToHashSet().ToList();
    }

    /// <summary>
    /// Pruning: a vertex with multiple edges is kept for now. Any other vertex has its edges taken
    /// off the far ends, and its neighbors are requeued and dropped from the kept set so they are
    /// judged again with their lower edge count. Example: a path A–B–C joined to a triangle C–D–E;
    /// A is cut, B then has one edge and is cut, and C keeps its two triangle edges.
    /// </summary>
    private IList<VertexNode> function(IList<VertexNode> ferroVertices)
    {
        Queue<VertexNode> queue = new Queue<VertexNode>(ferroVertices);
        HashSet<VertexNode> freeFerroVertices = new HashSet<VertexNode>();

        while (queue.Any())
        {
            VertexNode ferroVertice = queue.Dequeue();
            if (ferroVertice.HasMultipleEdges())
            {
                if (!freeFerroVertices.Contains(ferroVertice))
                {
                    freeFerroVertices.Add(ferroVertice);
                }

                continue;
            }

            setAllLinesToTheVertice(ferroVertice);

            var connectedVertices = ferroVertice.GetNeighbors();
            foreach (VertexNode it in connectedVertices)
            {
                queue.Enqueue(it);
                if (freeFerroVertices.Contains(it))
                {
                    freeFerroVertices.Remove(it);
                }
            }
        }

        return freeFerroVertices.ToList();
    }


    void setAllLinesToTheVertice(VertexNode fv)
    {
        foreach (var ln in fv.GetEdges())
        {
            // Only the far vertex loses the edge; fv's own edge list is left as is here, so its
            // neighbors can still be read right afterwards.
            ln.FindEndpoint(fv).RemoveEdgeTo(fv);
        }
    }

    public IList<IList<SurfaceLoop>> GetLoops()
    {
        // One grouper result per group; groups for which the grouper returns null are dropped.
        return lainesDireitasAgrupadas.Select(createEfDMByCurvedLines).Where(it => it is not null).ToList();
    }

    public IList<IList<SurfaceLoop>> GetRegions()
    {
        return lainesDireitasAgrupadas.Select(createSbDMByCurvedLines).Where(it => it is not null).ToList();
    }

    IList<SurfaceLoop> createEfDMByCurvedLines(IList<VertexNode> foundedFVAndHisGrupedLines)
    {
        return getEntities.getEfDM(doc, foundedFVAndHisGrupedLines);
    }

    IList<SurfaceLoop> createSbDMByCurvedLines(IList<VertexNode> foundedFVAndHisGrupedLines)
    {
        // Each pair returned by the grouper becomes one SurfaceLoop built in this document.
        return getEntities.getEiDMFR(doc, foundedFVAndHisGrupedLines).Select(pair =>
            new SurfaceLoop(doc, pair)).Where(it => it is not null).ToList();
    }

    void printLinesWithText(IList<VertexNode> ferroVertices)
    {
        // Places each vertex's index as a text note of size 0.2 at its point in the active view,
        // using the default text type.
        View currentView = (new UIDocument(doc)).ActiveGraphicalView;

        ElementId id = doc.GetDefaultElementTypeId(ElementTypeGroup.TextNoteType);

        foreach (var ferroVertice in ferroVertices)
        {
            TextNote.Create(doc, currentView.Id, ferroVertice.GetPoint().ToXYZ(), 0.2, ferroVertice.GetIndex().ToString(), id);
        }
    }

    public IList<IList<EnvPoint>> GetLinesWithEnvPointList(IList<ConnectedLine> envLines)
    {
        // Flattens the per-group results into one list of point lists, in group order.
        return lainesDireitasAgrupadas.SelectMany(
                foundedFVAndHisGrupedLines => GetLinesWithEnvPointList(foundedFVAndHisGrupedLines, envLines))
            .Where(it => it is not null).ToList();
    }

    private IList<IList<EnvPoint>> GetLinesWithEnvPointList(IList<VertexNode> ferroVertices, IList<ConnectedLine> envLines)
    {
        GeometryHelpers detect = new GeometryHelpers();

        // The loops returned for this group are flattened, and each item is reduced to its end
        // points.
        return getEntities.GroupLoops(doc, ferroVertices, envLines).SelectMany(i => i).Select(i => i.GetEndPoints()).Where(it => it is not null).ToList();
    }

    public IList<ConnectedLine> GetSegments(IList<IRevitLine> lines)
    {
        // Returns the ConnectedLine built for each input line, in input order; lines that were not
        // in the constructor's list are left out.
        return lines.Select(function).Where(it => it is not null).ToList();
    }

    private ConnectedLine function(IRevitLine lines)
    {
        if (!dictLinesAndEnvLines.ContainsKey(lines))
        {
            return null;
        }

        return dictLinesAndEnvLines[lines];
    }
}
