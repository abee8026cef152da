using System.Collections.Generic;

using Autodesk.Revit.DB;

using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal interface IEdgeExtractor
{
    /// <summary>
    /// Returns the edges of the given triangles as Revit lines.
    /// </summary>
    IList<Line> ExtractEdges(Document document, IList<ITriangle> triangles);
}
