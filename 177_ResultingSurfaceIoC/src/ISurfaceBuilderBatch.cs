using System.Collections.Generic;

using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal interface ISurfaceBuilderBatch
{
    /// <summary>
    /// Returns one triangle list per group.
    /// </summary>
    IList<IList<ITriangle>> BuildSurfaces(SurfaceSelection selection, IList<HostedTriangleSet> triangleSets, SelectionResult selectionResult);
}
