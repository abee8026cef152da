using Autodesk.Revit.DB;

using ResultingSurfaceIoC.Entities.LineNS;

using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

using System.Collections.Generic;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal interface ITriangleConverter
{
    /// <summary>
    /// Converts lines into triangles.
    /// </summary>
    IList<ITriangle> ConvertToTriangles(Document document, IList<EnvLine> lines);
}
