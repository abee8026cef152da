using Autodesk.Revit.DB;

using ResultingSurfaceIoC.Entities.LineNS;

using System.Collections.Generic;

internal interface ILineSimplifier
{
    /// <summary>
    /// Simplifies lines within the given tolerance.
    /// </summary>
    IList<IRevitLine> SimplifyLines(Document document, IList<IRevitLine> lines, double tolerance);
}
