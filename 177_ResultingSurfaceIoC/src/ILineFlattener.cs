using Autodesk.Revit.DB;

using ResultingSurfaceIoC.Entities.LineNS;

using System.Collections.Generic;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal interface ILineFlattener
{
    /// <summary>
    /// Collapses three levels of nesting into one flat line list.
    /// </summary>
    IList<EnvLine> CreateBufferContour(Document document, IList<IList<IList<EnvLine>>> lineGroups);
}
