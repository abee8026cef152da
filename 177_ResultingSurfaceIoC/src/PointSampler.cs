using System.Collections.Generic;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Takes the triangles of one element's surface that the selection keeps; index and count give the element's place in
/// the selection (for the progress).
/// </summary>
internal interface PointSampler
{
    IList<ITriangle> GetTriangles(Document document, HostedTriangleSet surface, SurfaceSelection selection, int index, int count);
}
