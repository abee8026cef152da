using System.Collections.Generic;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Makes the triangles at one corner of the boundary; SetDispatcher hands it the session that keeps the lines' triangles.
/// </summary>
internal interface ITriangleCreator
{
    IEnumerable<ITriangle> CreateTriangles(Document document, CornerJoint joint, SurfaceSelection selection);

    void SetDispatcher(IElementSession session);
}
