using System.Collections.Generic;

using Autodesk.Revit.DB;

using ResultingSurfaceIoC.Entities.LineNS;

internal interface ILineResolver
{
    /// <summary>
    /// Resolves lines from hosted triangle sets for the given selection.
    /// </summary>
    IList<IRevitLine> ResolveLines(Document document, IList<HostedTriangleSet> triangleSets, SurfaceSelection selection);
}
