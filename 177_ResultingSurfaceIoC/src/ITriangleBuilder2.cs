using System.Collections.Generic;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Turns surface loops into triangles within a document.
/// </summary>
internal interface ITriangleBuilder2
{
    IList<ITriangle> BuildTriangles(Document document, IList<SurfaceLoop> loops);
}
