using System.Collections.Generic;

using Autodesk.Revit.DB;

using ResultingSurfaceIoC.Entities.LineNS;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal interface ILineResolver
{
    /// <summary>
    /// Resolves lines from hosted triangle sets for the given selection.
    /// </summary>
    IList<IRevitLine> ResolveLines(Document document, IList<HostedTriangleSet> triangleSets, SurfaceSelection selection);
}
