using System.Collections.Generic;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// The flat piece of a right-hand corner, at the vertex's height: the vertex and its two points moved sideways
/// from the incoming and outgoing edges by the horizontal offset (as the slope sides are moved). A piece with
/// no area gives no triangle.
/// </summary>
internal sealed class PlanarTriangulator : ITriangleCreator
{
    private IElementSession _session;

    public IEnumerable<ITriangle> CreateTriangles(Document document, CornerJoint joint, SurfaceSelection selection)
    {
        double offset = selection.GetSettings().HorizontalOffset;
        EnvPoint vertex = joint.GetVertex();
        EnvPoint incoming = vertex + joint.GetIncomingDirection().CrossProduct(EnvPoint.BasisZ).Normalize() * offset;
        EnvPoint outgoing = vertex + joint.GetOutgoingDirection().CrossProduct(EnvPoint.BasisZ).Normalize() * offset;
        var triangle = new SurfaceTriangle(new List<EnvPoint> { vertex, incoming, outgoing });
        return triangle.IsValid() ? new List<ITriangle> { triangle } : new List<ITriangle>();
    }

    public void SetDispatcher(IElementSession session)
    {
        _session = session;
    }
}
