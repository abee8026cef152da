/*
 * Returns the candidate points that have no existing point within a tolerance. The spatial query
 * is handed the existing points first, then each candidate is looked up with FindNearestPoint. The
 * XYZ overload converts to EnvPoint, runs the same merge, and maps the surviving points back.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Utils;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class PointDeduplicator : IListMerger
{
    private readonly ISpatialPointQuery _pointQuery;
    /// <summary>
    /// Kept as a field so IsKnown, called through Where, can read the tolerance of the current
    /// call.
    /// </summary>
    private double _tolerance;

    public PointDeduplicator(ISpatialPointQuery pointQuery)
    {
        _pointQuery = pointQuery;
    }

    private bool IsKnown(EnvPoint point)
    {
        return _pointQuery.FindNearestPoint(point, _tolerance) != null;
    }

    public IList<EnvPoint> MergePoints(IList<EnvPoint> existing, IList<EnvPoint> candidates, bool useZ = false, double tolerance = 1e-05)
    {
        _tolerance = tolerance;
        _pointQuery.FindPointsWithin(existing, _tolerance, useZ);
        return candidates.Where(IsNew).ToList();
    }

    public IList<XYZ> MergePoints(IList<XYZ> existing, IList<XYZ> candidates, bool useZ = false, double tolerance = 1e-05)
    {
        // The created EnvPoint objects are the keys, and the other overload returns those same
        // instances, so each result maps back to its XYZ.
        Dictionary<EnvPoint, XYZ> pointToXyz = candidates.ToDictionary(p => new EnvPoint(p.X, p.Y, p.Z), p => p);
        List<EnvPoint> existingPoints = existing.Select(p => new EnvPoint(p.X, p.Y, p.Z)).ToList();
        List<EnvPoint> candidatePoints = pointToXyz.Select(pair => pair.Key).ToList();

        return MergePoints(existingPoints, candidatePoints, useZ, tolerance)
            .Select(p => pointToXyz[p])
            .ToList();
    }

    private bool IsNew(EnvPoint point)
    {
        return !IsKnown(point);
    }
}
