using Autodesk.Revit.DB;

using ResultingSurfaceIoC.Entities.LineNS;

using System.Collections.Generic;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal interface ILineSimplifier
{
    /// <summary>
    /// Simplifies lines within the given tolerance.
    /// </summary>
    IList<IRevitLine> SimplifyLines(Document document, IList<IRevitLine> lines, double tolerance);
}
