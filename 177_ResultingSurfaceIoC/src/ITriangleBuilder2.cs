using System.Collections.Generic;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

/// <summary>
/// Turns surface loops into triangles within a document.
/// </summary>
internal interface ITriangleBuilder2
{
    IList<ITriangle> BuildTriangles(Document document, IList<SurfaceLoop> loops);
}
