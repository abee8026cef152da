/*
 * Represents an edge between two VertexNode objects, building an EnvLine from their points once in
 * the constructor so that the line and its Id stay fixed. PathWalker directions choose which end
 * is current and which is opposite. The line can be written into a Revit document through
 * GeometryHelpers.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.LineNS;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class ConnectedLine
{
    private readonly VertexNode _start;
    private readonly VertexNode _end;
    private readonly IRevitLine _line;
    private readonly IList<VertexNode> _endpoints;

    public ConnectedLine(VertexNode start, VertexNode end)
    {
        _start = start;
        _end = end;
        _endpoints = new List<VertexNode> { _start, _end };
        _line = new EnvLine(_start.GetPoint(), _end.GetPoint());
    }

    public IRevitLine Line()
    {
        return _line;
    }

    public uint GetId()
    {
        return Line().Id;
    }

    public IList<VertexNode> Endpoints()
    {
        return _endpoints;
    }

    /// <summary>
    /// Forward yields the start and any other direction yields the end. GetOpposite mirrors this,
    /// so for one direction the pair returns both ends.
    /// </summary>
    public VertexNode GetEndpoint(PathWalker.Direction direction)
    {
        if (!direction.Equals(PathWalker.Direction.Forward))
        {
            return _end;
        }
        return _start;
    }

    public VertexNode GetOpposite(PathWalker.Direction direction)
    {
        if (!direction.Equals(PathWalker.Direction.Forward))
        {
            return _start;
        }
        return _end;
    }

    /// <summary>
    /// Matches each of the two stored ends by Equals and returns the default value when the target
    /// is neither.
    /// </summary>
    public VertexNode FindEndpoint(VertexNode target)
    {
        return Endpoints().FirstOrDefault(x => x.Equals(target));
    }

    public void AddToDocument(Document doc)
    {
        new GeometryHelpers().CreateLineElements(doc, new List<IRevitLine> { Line() }, true);
    }
}
