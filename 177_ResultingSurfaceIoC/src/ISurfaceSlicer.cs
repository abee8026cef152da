using System.Collections.Generic;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

/// <summary>
/// Splits triangle sets into groups for the selection.
/// </summary>
internal interface ISurfaceSlicer
{
    IList<IList<ITriangle>> Slice(Document document, IList<HostedTriangleSet> triangleSets, SurfaceSelection selection);
}
