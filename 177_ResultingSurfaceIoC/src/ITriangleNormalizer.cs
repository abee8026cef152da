using System.Collections.Generic;

using Autodesk.Revit.DB;

using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

internal interface ITriangleNormalizer
{
    /// <summary>
    /// Normalises the given triangles.
    /// </summary>
    IList<ITriangle> NormalizeTriangles(Document document, IList<ITriangle> triangles);
}
