using Autodesk.Revit.DB;

using ResultingSurfaceIoC.Entities.LineNS;

using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

using System.Collections.Generic;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal interface ITriangleBuilder
{
    /// <summary>
    /// The entry pairs a triangle with points grouped by line.
    /// </summary>
    IList<ITriangle> BuildTriangles(Document document, KeyValuePair<ITriangle, Dictionary<IRevitLine, List<EnvPoint>>> entry);
}
