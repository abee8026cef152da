using System.Collections.Generic;

using Autodesk.Revit.DB;

using ResultingSurfaceIoC.Entities.LineNS;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal interface ICurveLoopBuilder
{
    /// <summary>
    /// lineGroups has three levels of nesting; the result is a single flat list of lines.
    /// </summary>
    IList<EnvLine> BuildCurveLoops(Document document, IList<IList<IList<EnvLine>>> lineGroups, bool flag);

    /// <summary>
    /// Builds one Revit CurveLoop from an ordered list of lines.
    /// </summary>
    CurveLoop ToCurveLoop(IList<EnvLine> lines);
}
