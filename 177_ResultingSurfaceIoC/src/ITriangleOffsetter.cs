using Autodesk.Revit.DB;

using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

using System.Collections.Generic;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal interface ITriangleOffsetter
{
    /// <summary>
    /// Returns the triangles offset by distance.
    /// </summary>
    IList<ITriangle> OffsetTriangles(Document document, IList<ITriangle> triangles, double distance);
}
