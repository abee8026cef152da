/*
 * Checks whether two triangle sets touch: every distinct point of the first set must find a
 * nearest surface point among the second set, looked up through the injected TriangleFilter2,
 * which is disposed at the end of each call.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;
using System.Collections.Generic;
using System.Linq;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed partial class SurfacePointFilter : ITriangleRelation
{
    private readonly TriangleFilter2 triangleFilter;

    public SurfacePointFilter(TriangleFilter2 filter) => triangleFilter = filter;

    public bool IsConnected(Document document,
        IList<ITriangle> triangles,
        IList<ITriangle> otherTriangles)
    {
        using (triangleFilter)
        {
            // The filter is loaded with the other set before any lookup, so each HasMatch searches
            // only those triangles; an empty first set gives true.
            triangleFilter.ResetTriangles(otherTriangles);
            return GetDistinctPoints(triangles).All(HasMatch);
        }
    }

    private IList<EnvPoint> GetDistinctPoints(IList<ITriangle> triangles) =>
        triangles.SelectMany(j => j.GetEnvPoints()).Distinct().ToList();

    private bool HasMatch(EnvPoint point) => triangleFilter.FindNearestSurfacePoint(point, true, true) != null;
}
