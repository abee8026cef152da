using Autodesk.Revit.DB;

using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

using System.Collections.Generic;

internal interface ITriangleOffsetter
{
    /// <summary>
    /// Returns the triangles offset by distance.
    /// </summary>
    IList<ITriangle> OffsetTriangles(Document document, IList<ITriangle> triangles, double distance);
}
