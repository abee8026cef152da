using Autodesk.Revit.DB;

using ResultingSurfaceIoC.Entities.LineNS;

using System.Collections.Generic;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal interface IMeshLineExtractor
{
    /// <summary>
    /// Extracts grouped lines from either a mesh or existing line groups.
    /// </summary>
    IList<IList<IRevitLine>> ExtractMeshLines(Document document, Mesh mesh);

    IList<IList<IRevitLine>> ExtractMeshLines(Document document, IList<IList<IRevitLine>> lineGroups);
}
