using System.Collections.Generic;

using Autodesk.Revit.DB;

using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

internal interface IEdgeExtractor
{
    /// <summary>
    /// Returns the edges of the given triangles as Revit lines.
    /// </summary>
    IList<Line> ExtractEdges(Document document, IList<ITriangle> triangles);
}
