using System.Collections.Generic;

using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

internal interface ISurfaceBuilderBatch
{
    /// <summary>
    /// Returns one triangle list per group.
    /// </summary>
    IList<IList<ITriangle>> BuildSurfaces(SurfaceSelection selection, IList<HostedTriangleSet> triangleSets, SelectionResult selectionResult);
}
