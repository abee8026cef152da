using System.Collections.Generic;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Creates one surface element from a group of triangles.
/// </summary>
internal interface ISurfaceBuilder2
{
    Element CreateSurface(Document document, SelectionResult selectionResult, IList<ITriangle> triangles);
}
