/*
 * Models a straight edge between two EdgePoints and builds its EnvLine once, in the constructor,
 * from the endpoints' points. The direction accessors pair up: Forward gives start as the endpoint
 * and end as the opposite, and any other direction swaps them. FindNeighbor and
 * RegisterWithDocument work through the same stored endpoints and line.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.LineNS;

namespace ResultingSurfaceIoC; // the surface tool's own global classes, with 177's: other parts hold global classes of the same names

internal sealed class BoundaryEdge
{
    private readonly EdgePoint start;
    private readonly EdgePoint end;
    private readonly IRevitLine line;
    private readonly IList<EdgePoint> endpoints;

    public BoundaryEdge(EdgePoint start, EdgePoint end)
    {
        this.start = start;
        this.end = end;
        endpoints = new List<EdgePoint> { start, end };
        // Built once here, so GetRevitLine and GetLineId always refer to this same line object.
        line = new EnvLine(start.GetPoint(), end.GetPoint());
    }

    public IRevitLine GetRevitLine()
    {
        return line;
    }

    public uint GetLineId()
    {
        return GetRevitLine().Id;
    }

    public IList<EdgePoint> GetEndpoints()
    {
        return endpoints;
    }

    public EdgePoint GetEndpointForDirection(LineDirection.Direction x)
    {
        if (!x.Equals(LineDirection.Direction.Forward))
        {
            return end;
        }

        return start;
    }

    public EdgePoint GetOppositeEndpoint(LineDirection.Direction x)
    {
        if (!x.Equals(LineDirection.Direction.Forward))
        {
            return start;
        }

        return end;
    }

    /// <summary>
    /// Start is checked before end, so if both endpoints almost match, start is returned; if
    /// neither matches, the result is null.
    /// </summary>
    public EdgePoint FindNeighbor(EdgePoint target)
    {
        return GetEndpoints()
            .FirstOrDefault(_ => _.Position.IsAlmostEqualTo(target.Position));
    }

    public void RegisterWithDocument(Document doc)
    {
        new LineCommitter().Commit(doc, new List<IRevitLine> { GetRevitLine() }, true);
    }
}
