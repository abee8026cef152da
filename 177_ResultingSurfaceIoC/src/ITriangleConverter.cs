using Autodesk.Revit.DB;

using ResultingSurfaceIoC.Entities.LineNS;

using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

using System.Collections.Generic;

internal interface ITriangleConverter
{
    /// <summary>
    /// Converts lines into triangles.
    /// </summary>
    IList<ITriangle> ConvertToTriangles(Document document, IList<EnvLine> lines);
}
