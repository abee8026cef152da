using System.Collections.Generic;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Splits triangle sets into groups for the selection.
/// </summary>
internal interface ISurfaceSlicer
{
    IList<IList<ITriangle>> Slice(Document document, IList<HostedTriangleSet> triangleSets, SurfaceSelection selection);
}
