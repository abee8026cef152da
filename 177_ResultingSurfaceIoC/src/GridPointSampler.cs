using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Services.Common;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// The triangles of one element's surface that lie within the selection's height bounds (the excavation builder sets
/// the lower bound before it asks), each given the document it is built in.
/// </summary>
internal sealed class GridPointSampler : PointSampler
{
    public IList<ITriangle> GetTriangles(Document document, HostedTriangleSet surface, SurfaceSelection selection, int index, int count)
    {
        double lower = selection.GetLowerBound() - GlobalTolerance.Value;
        double upper = selection.GetUpperBound() + GlobalTolerance.Value;
        var kept = surface.GetTriangles().Where(t => t.Points.All(p => p.Z >= lower && p.Z <= upper)).ToList();
        kept.ForEach(t => t.Document = document);
        return kept;
    }
}
